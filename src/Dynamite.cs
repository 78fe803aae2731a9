/*
 * A dynamite stick that counts down from creation, playing its mesh animation, then pushes every
 * rigidbody within radius outward, plays each particle system under FXExplosion and shakes the
 * camera once. The effect object is detached so it outlives the stick and removes itself after its
 * longest particle duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dynamite : MonoBehaviour
{
    [SerializeField]
    private float power = 10.0f;
    [SerializeField]
    private float radius = 5.0f;
    [SerializeField]
    private Vector2 timeBeforeExplosion;
    [SerializeField]
    private GameObject FXExplosion;
    [SerializeField]
    private GameObject Mesh;

    /// <summary>
    /// Set by DynamiteEverything right after Instantiate; Awake starts the countdown first, but the
    /// field is read only after the wait.
    /// </summary>
    private CameraShaking cameraShaking;

    void Awake()
    {
        StartCoroutine(EXPLOSE());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator EXPLOSE()
    {
        Mesh.GetComponent<Animator>().SetTrigger("Explose");
        yield return new WaitForSeconds(Random.Range(timeBeforeExplosion.x, timeBeforeExplosion.y));
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
 
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();
         
            if (rb != null)
                rb.AddExplosionForce(power, transform.position, radius, 1.0f, ForceMode.Impulse);
        }
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        // Starts from the first child's duration and keeps the largest, e.g. durations 1.5, 2 and
        // 0.8 give 2 seconds.
        float durationMax = FXExplosion.transform.GetChild(0).GetComponent<ParticleSystem>().main.duration;
        for (int i = 0; i < FXExplosion.transform.childCount; i++)
        {
            FXExplosion.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
            if (FXExplosion.transform.GetChild(i).GetComponent<ParticleSystem>().main.duration > durationMax)
                durationMax = FXExplosion.transform.GetChild(i).GetComponent<ParticleSystem>().main.duration;
        }
        cameraShaking.GetShake(1);
        // Moving the effect to this object's parent keeps it alive when the dynamite is destroyed
        // below.
        FXExplosion.transform.parent = transform.parent;
        FXExplosion.GetComponent<DestroySelf>().destroySelf(durationMax);
        Destroy(gameObject);
    }

    public void setCameraShaking(CameraShaking obj)
    {
        cameraShaking = obj;
    }
}
