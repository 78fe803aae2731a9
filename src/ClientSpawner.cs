/*
 * Spawns customers at random intervals, seats each at a free seat and gives it a random order from
 * DonutManager, then handles served, failed and leaving customers. Spawned clients are parented
 * under this object, so its child count tracks who is still present; sendInfoToClient and
 * checkIsEmpty rely on that. Spawning repeats until GameplayManager closes it after the last
 * expected client, and SetEmpty then ends the game once the room is both closed and empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Seat
{
    [SerializeField]
    public Transform SeatLocation;
    /// <summary>
    /// Seats start free; the spawner marks one taken when it sends a client there, and setAvailable
    /// frees it by matching the Transform.
    /// </summary>
    public bool isAvailable =true;
}

public class ClientSpawner : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> clients;
    [SerializeField]
    private List<Seat> SeatGroup;
    [SerializeField]
    private Transform exit;
    [SerializeField]
    private Vector2 rangeTimeSpawning;
    [SerializeField]
    private DonutManager donutManager;
    [SerializeField]
    private GameObject FunFetti;
    [SerializeField]
    private GameplayManager gameplayManager;

    /// <summary>
    /// Set by GameplayManager once the expected number of clients has entered; when true, the spawn
    /// loop stops re-arming itself.
    /// </summary>
    private bool isClosed;


    void OnEnable()
    {
        isClosed = false;
        StartCoroutine(WaitBeforeNextClient());
    }

    // Update is called once per frame
    void Update()
    {
       
    }



    /// <summary>
    /// Re-arms itself by starting a new copy at the end of each pass, so the loop ends only when
    /// isClosed is true or StopAllCoroutines runs. When every seat is taken it spawns nothing but
    /// still waits and tries again.
    /// </summary>
    IEnumerator WaitBeforeNextClient()
    {
        yield return new WaitForSeconds(0.01f);
        if (!isClosed)
        {
            bool seatsTaken = true;
            for (int i = 0; i < SeatGroup.Count; i++)
            {
                if (SeatGroup[i].isAvailable) seatsTaken = false;
            }
            if (!seatsTaken)
            {
                GameObject client = Instantiate(clients[Random.Range(0, clients.Count)]);
                gameplayManager.setClientArrived();
                client.transform.parent = this.transform;
                client.transform.position = this.transform.position;
           
                // This retry loop terminates because the check above found at least one free seat.
                int val = 0;
                do
                {
                    val = Random.Range(0, SeatGroup.Count);
                } while (!SeatGroup[val].isAvailable);
                client.GetComponent<MooveCharacter>().setTargetPosition(SeatGroup[val].SeatLocation);

                // c is the list's own entry, not a copy, so setting characterWhoWanted changes
                // that entry for every later reader of cupcakeList.
                Cupcake c = donutManager.cupcakeList[Random.Range(0, donutManager.cupcakeList.Count)];
                c.characterWhoWanted = client;
                client.GetComponent<MooveCharacter>().setDonutRequired(c.cupcakeUI);
                client.GetComponent<MooveCharacter>().setCupcakeMesh(c.cupcakeGameobject);
                client.GetComponent<MooveCharacter>().setExit(exit);
            

                SeatGroup[val].isAvailable = false;
            }
            yield return new WaitForSeconds(Random.Range(rangeTimeSpawning.x, rangeTimeSpawning.y));
            StartCoroutine(WaitBeforeNextClient());
        }
        
    }

    public void setAvailable(Transform value)
    {
        for( int i = 0; i < SeatGroup.Count; i++)
        {
            if (SeatGroup[i].SeatLocation== value)
            {
                SeatGroup[i].isAvailable = true;
            }
        }
    }

    /// <summary>
    /// Acts only if character is still a child of this spawner, otherwise nothing happens. On a
    /// match it tells the client, raises the rating by one, counts the serve and plays every
    /// particle system under FunFetti.
    /// </summary>
    public void sendInfoToClient(GameObject character)
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject == character)
            {
                character.GetComponent<MooveCharacter>().hasHisCupcake();
                gameplayManager.setRate(gameplayManager.getRate() + 1);
                gameplayManager.setClientCounter();
                for (int j = 0; j < FunFetti.transform.childCount; j++)
                {
                    FunFetti.transform.GetChild(j).GetComponent<ParticleSystem>().Play();
                }
                return;
            }
        }
    }

    public void addToWantedList(Cupcake cupcake)
    {
        donutManager.cupCakeWanted.Add(cupcake);
    }
    /// <summary>
    /// Removes only the first wanted entry whose characterWhoWanted is obj; later ones stay.
    /// </summary>
    public void deletefromWantedList(GameObject obj)
    {
        for (int i = 0; i < donutManager.cupCakeWanted.Count; i++)
        {
            if (donutManager.cupCakeWanted[i].characterWhoWanted == obj)
            {
                donutManager.cupCakeWanted.Remove(donutManager.cupCakeWanted[i]);
                return;
            }
        }
    }

    public void clientFailed()
    {
        gameplayManager.setRate(gameplayManager.getRate() - 1);
    }

    public void setIsClosed(bool val)
    {
        isClosed = val;
    }

    public void SetEmpty()
    {
        StartCoroutine(checkIsEmpty());
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the short wait lets just-removed clients
    /// leave the hierarchy before counting. StopAllCoroutines here also halts the spawn loop.
    /// </summary>
    IEnumerator checkIsEmpty()
    {
        yield return new WaitForSeconds(0.03f);
        if (this.transform.childCount == 0 && isClosed)
        {
            gameplayManager.setGameFinished();
            StopAllCoroutines();
        }
    }
}
