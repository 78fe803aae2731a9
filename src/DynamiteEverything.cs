/*
 * Runs a timed dynamite barrage: StartEffect, ignored while one is active, spawns dynamite at
 * random intervals at random points in the rectangle spanned by its first two children, each with
 * a random yaw, until EffectDuration has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamiteEverything : MonoBehaviour
{
    [SerializeField]
    private CameraShaking cameraShaking;
    [SerializeField]
    private GameObject dynamite;
    [SerializeField]
    private Vector2 TimeSpawnDynamite;
    [SerializeField]
    private float EffectDuration;

    private bool EffectActivated;
    private Vector2 posX;
    private Vector2 posZ;
    // Start is called before the first frame update
    void Start()
    {
        // The rectangle corners are read once here; moving the children later has no effect.
        posX = new Vector2 (transform.GetChild(0).transform.position.x, transform.GetChild(1).transform.position.x);
        posZ = new Vector2(transform.GetChild(0).transform.position.z, transform.GetChild(1).transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void StartEffect()
    {
        
        if (!EffectActivated)
        {
            EffectActivated = true;
            StartCoroutine(EndOfEffect());
        }
    }

    IEnumerator EndOfEffect()
    {
        StartCoroutine(SpawnExplosion());
        yield return new WaitForSeconds(EffectDuration);
        EffectActivated = false;
        // Ends the self-restarting SpawnExplosion chain; dynamite already spawned still explodes.
        StopAllCoroutines();
    }

    IEnumerator SpawnExplosion()
    {
        yield return new WaitForSeconds(Random.Range(TimeSpawnDynamite.x,TimeSpawnDynamite.y));
        Vector3 pos = new Vector3(Random.Range(posX.x, posX.y), transform.position.y, Random.Range(posZ.x, posZ.y));
        Vector3 initialRot = dynamite.transform.rotation.eulerAngles;
        // Integer Random.Range gives whole degrees from 0 to 359.
        Quaternion newRot = Quaternion.Euler(initialRot.x, Random.Range(0,360), initialRot.z);
        GameObject obj = Instantiate(dynamite, pos,newRot);
        obj.GetComponent<Dynamite>().setCameraShaking(cameraShaking);
        StartCoroutine(SpawnExplosion());

    }
}
