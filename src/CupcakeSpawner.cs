/*
 * Holds the cupcakes waiting to be flicked and launches a replacement after a random delay each
 * time one is used. Every cupcake, whether already in the scene, rebuilt from cupcakeStart or
 * launched, gets the GameplayManager and explosion particle before use. After a launch, disabling
 * the spawner destroys its cupcakes so enabling it can rebuild the starting layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CupcakeSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject cupcake;
    [SerializeField]
    private GameplayManager gameplayManager;
    [SerializeField]
    private Vector2 power;
    [SerializeField]
    private int angleRandom;
    [SerializeField]
    private Vector2 time;
    [SerializeField]
    private GameObject cupcakeParticle;
    [SerializeField]
    private GameObject cupcakeStart;
    // Start is called before the first frame update
    private bool firstInitialiazed;
    /// <summary>
    /// Set by each launch and cleared by the rebuild, so OnDisable clears children only if a launch
    /// happened since the last rebuild.
    /// </summary>
    private bool canDestroy;
    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<DonutCollided>().setGameplayManager(gameplayManager);
            transform.GetChild(i).GetComponent<DonutCollided>().getParticleCupcakeExplosion(cupcakeParticle);
        }
    }


    /// <summary>
    /// Only once a launch has cleared the station is the stored cupcakeStart layout cloned in; the
    /// first enable keeps the scene's own children, and a rebuilt layout stays until a new launch.
    /// </summary>
    void OnEnable()
    { 
       
        if (firstInitialiazed && canDestroy)
        {
            canDestroy = false;
            GameObject init = Instantiate(cupcakeStart);
            // SetParent removes the child from init and shifts the remaining indices, so one pass
            // of the inner loop can skip children; the outer while repeats until init is empty.
            while (init.transform.childCount > 0)
            {
                for (int i = 0; i < init.transform.childCount; i++)
                {
                    init.transform.GetChild(i).GetComponent<DonutCollided>().setGameplayManager(gameplayManager);
                    init.transform.GetChild(i).GetComponent<DonutCollided>().getParticleCupcakeExplosion(cupcakeParticle);
                    init.transform.GetChild(i).transform.SetParent(transform, false);
                }
            }
            Destroy(init);
            

        }

    }


    void OnDisable()
    {
        if (firstInitialiazed && canDestroy)
        {
            // Destroy is deferred to the end of the frame, so the child count stays fixed during
            // this loop.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void addNewCupCake()
    {   
        firstInitialiazed = true;
        canDestroy = true;
        StartCoroutine(launch());
    }

    IEnumerator launch()
    {
        yield return new WaitForSeconds(Random.Range(time.x, time.y));
        GameObject obj = Instantiate(cupcake, transform.position, cupcake.transform.rotation);
        obj.transform.SetParent(transform, true);
        obj.GetComponent<DonutCollided>().setGameplayManager(gameplayManager);
        obj.GetComponent<DonutCollided>().getParticleCupcakeExplosion(cupcakeParticle);
        // The spawner itself is yawed so transform.forward gives the launch direction, then
        // restored; the int Random.Range excludes its upper bound, so angleRandom 15 gives -15 to
        // 14 degrees.
        Vector3 randomRot = transform.rotation.eulerAngles;
        randomRot = new Vector3(randomRot.x, randomRot.y + Random.Range(-angleRandom, angleRandom), randomRot.z);
        Quaternion initialRot = transform.rotation;
        transform.rotation = Quaternion.Euler(randomRot);
        // Rotation is frozen on every axis so the impulse only translates the cupcake.
        obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
        obj.GetComponent<Rigidbody>().AddForce(transform.forward * Random.Range(power.x, power.y), ForceMode.Impulse);
        transform.rotation = initialRot;
    }
}
