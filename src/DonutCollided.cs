/*
 * Handles a launched cupcake's contacts. Entering a "ToppingChocolate" or "ToppingClassic" trigger
 * activates the matching child on it, serves the earliest wanted order whose cupcake has that same
 * child active, and then removes this cupcake and asks its parent spawner for a new one, even when
 * no order matched. Wall hits extend the combo, floor contact locks vertical motion, and cupcake
 * hits spawn the explosion effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DonutCollided : MonoBehaviour
{
    [SerializeField]
    private GameplayManager gameplayManager;
    private GameObject particleExplosion;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "ToppingChocolate")
        {
            gameObject.transform.Find("Chocolat").gameObject.SetActive(true);
            List<Cupcake> list = gameplayManager.GetDonutWanted();
            for (int i = 0; i < list.Count; i++)
            {
                
                // Matching only checks whether the wanted cupcake's same-named child is active, so
                // the first such entry in list order is served.
                if (list[i].cupcakeGameobject.transform.Find("Chocolat").gameObject.activeSelf)
                {
                    // deleteCupcakeWanted removes entry i from the list being iterated, so the
                    // loop must return right away.
                    gameplayManager.deleteCupcakeWanted(i);
                    StartCoroutine(deleteself());
                    return;
                }
            }
            StartCoroutine(deleteself());
            return;
        }
        if (collision.transform.tag == "ToppingClassic")
        {
            gameObject.transform.Find("Fraise").gameObject.SetActive(true);
            List<Cupcake> list = gameplayManager.GetDonutWanted();
            for (int i = 0; i < list.Count; i++)
            {
                
                if (list[i].cupcakeGameobject.transform.Find("Fraise").gameObject.activeSelf)
                {
                    gameplayManager.deleteCupcakeWanted(i);
                    StartCoroutine(deleteself());
                    return;
                }
            }
            StartCoroutine(deleteself());
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag=="Wall")
        {
            gameplayManager._addDonutToCombo();
        }
               
        if (collision.transform.tag == "Floor")
        {
            // On the floor the Y position is also frozen; OnCollisionExit lifts only that freeze
            // and keeps rotation frozen.
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionY;
        }
        if (collision.transform.tag == "Cupcake")
        {
            Instantiate(particleExplosion, collision.GetContact(0).point, particleExplosion.transform.rotation);              
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.transform.tag == "Floor")
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
        }
    }

    public void setGameplayManager(GameplayManager manager)
    {
        gameplayManager = manager;
    }

    public void getParticleCupcakeExplosion(GameObject obj)
    {
        particleExplosion = obj;
    }

    IEnumerator deleteself()
    {
        // Requires the parent to carry a CupcakeSpawner; the replacement launch is started before
        // this object is destroyed.
        yield return new WaitForSeconds(0.1f);
        transform.parent.GetComponent<CupcakeSpawner>().addNewCupCake();
        Destroy(gameObject);
    }

   
}
