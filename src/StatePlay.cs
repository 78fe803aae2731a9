using UnityEngine;
using TMPro;

/// <summary>
/// Plays the cat head and "Nice" feedback, and shows the end-of-game screen.
/// </summary>
public class StatePlay : MonoBehaviour
{
    [SerializeField]
    private Animator catHead;
    [SerializeField]
    private Animator nice;
    [SerializeField]
    private GameObject endOfGame;
    [SerializeField]
    private TextMeshProUGUI scoreText;

    public void playCatHead()
    {
        catHead.SetTrigger("Play");
    }

    public void playNice()
    {
        nice.SetTrigger("Play");
    }

    /// <summary>
    /// Shows the score, from 0 to 10, and pauses time.
    /// </summary>
    public void enableEndOfGame(int score)
    {
        endOfGame.SetActive(true);
        scoreText.text = score.ToString();
        Time.timeScale = 0;
    }
}
