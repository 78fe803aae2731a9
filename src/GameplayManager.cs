/*
 * Holds the game state: combo count, customer rating and entered and served counters. Enabling it
 * resets the counters, restores the time scale, pushes the starting rating to the slider and
 * reopens the spawner. It closes the spawner once clientRemaining clients have entered and turns
 * served over entered into the end score.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayManager : MonoBehaviour
{
    [SerializeField]
    private ComboManager comboManager;
    [SerializeField]
    private int donutCombo;
    [SerializeField]
    private DonutManager donutManager;
    [SerializeField]
    private ClientSpawner clientSpawner;
    [SerializeField]
    private int clientRemaining;
    [SerializeField]
    private ClientRate clientRate;
    /// <summary>
    /// Starting rating; at runtime each served client adds 1 and each failed one subtracts 1, with
    /// no bounds here.
    /// </summary>
    [SerializeField]
    private int rate=7;
    [SerializeField]
    private StatePlay statePlay;

    private int clientEnteredCounter;
    private int clientServedCounter;
    private void OnEnable()
    {
        donutCombo = 0;
        clientServedCounter = 0;
        clientEnteredCounter = 0;
        clientRate.setRate(rate);
        Time.timeScale = 1;
        clientSpawner.setIsClosed(false);
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    public void _addDonutToCombo()
    {
        donutCombo++;
        comboManager.changeScore(donutCombo);
    }

    public void _resetDonutCombo()
    {
        donutCombo = 0;
    }
    public List<Cupcake> GetDonutWanted()
    {
        return donutManager.cupCakeWanted;
    }

    public void deleteCupcakeWanted(int i)
    {
        // The client is notified before its entry is removed, since the removal drops the only
        // link to characterWhoWanted.
        clientSpawner.sendInfoToClient(donutManager.cupCakeWanted[i].characterWhoWanted);
        donutManager.cupCakeWanted.Remove(donutManager.cupCakeWanted[i]);
    }
    
    public int getRate()
    {
        return rate;
    }
    public void setRate(int val)
    {
        rate = val;
        clientRate.setRate(val);
    }

    public void setClientCounter()
    {
        clientServedCounter++;
        statePlay.playNice();


    }

    public void setClientArrived()
    {
        clientEnteredCounter++;
        // Exact equality closes the spawner on the clientRemaining-th arrival, e.g. 10 makes the
        // tenth client the last; with 0 or less it never closes.
        if (clientEnteredCounter == clientRemaining)
        {
            clientSpawner.setIsClosed(true);
        }
    }

    public void setGameFinished()
    {
        // Score from 0 to 10, rounded down by integer division. E.g. 7 served of 9 entered gives
        // 70/9 = 7. No client entered gives 0.
        statePlay.enableEndOfGame(10 * clientServedCounter / Mathf.Max(clientEnteredCounter, 1));
    }
}
