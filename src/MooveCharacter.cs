/*
 * Moves the client toward one target at a time: first the seat given by setTargetPosition, then
 * the exit. On reaching the seat, it clones the required order as its own child, registers a
 * Cupcake with the parent ClientSpawner and starts a timer of waitingTime seconds. Either
 * hasHisCupcake or the timer ends the wait by calling leave, which frees the seat and sends the
 * client to the exit; the timer also reports a failure and removes the wish. Reaching the exit
 * empties the spawner's slot and destroys the client. The setters for order, mesh and exit must
 * run before the client reaches its seat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A client: walks to its seat, orders a cupcake and waits for it, then walks out by the exit.
/// </summary>
public class MooveCharacter : MonoBehaviour
{
    [SerializeField]
    private float speed;
    [SerializeField]
    private float waitingTime;

    private Transform targetPosition;
    private Transform seat;
    private Transform exit;
    private GameObject donutRequired;
    private GameObject cupcakeMesh;
    private GameObject order;
    private ClientSpawner clientSpawner;

    void Start()
    {
        // The spawner parents each client to itself.
        clientSpawner = transform.parent.GetComponent<ClientSpawner>();
    }

    // Update is called once per frame
    void Update()
    {
        if (targetPosition == null)
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPosition.position, speed * Time.deltaTime);
        // Exact arrival is reached because MoveTowards returns the target itself once it lies
        // within one step.
        if (transform.position != targetPosition.position)
        {
            return;
        }
        if (targetPosition == exit)
        {
            clientSpawner.SetEmpty();
            Destroy(gameObject);
        }
        else
        {
            order = Instantiate(donutRequired);
            order.transform.SetParent(transform, false);
            clientSpawner.addToWantedList(new Cupcake { cupcakeGameobject = cupcakeMesh, cupcakeUI = donutRequired, characterWhoWanted = gameObject });
            StartCoroutine(Waiting());
        }
        // Cleared after either arrival, so each branch runs once and the client stays still while
        // it waits.
        targetPosition = null;
    }

    IEnumerator Waiting()
    {
        yield return new WaitForSeconds(waitingTime);
        clientSpawner.clientFailed();
        clientSpawner.deletefromWantedList(gameObject);
        leave();
    }

    public void setTargetPosition(Transform value)
    {
        seat = value;
        targetPosition = value;
    }

    public void setDonutRequired(GameObject value)
    {
        donutRequired = value;
    }

    public void setCupcakeMesh(GameObject value)
    {
        cupcakeMesh = value;
    }

    public void setExit(Transform value)
    {
        exit = value;
    }

    public void hasHisCupcake()
    {
        // Stops Waiting first, so a served client is not also counted as failed.
        StopAllCoroutines();
        leave();
    }

    void leave()
    {
        Destroy(order);
        clientSpawner.setAvailable(seat);
        targetPosition = exit;
    }
}
