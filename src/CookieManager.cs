/*
 * Moves a flicked cookie: GetMouseDown passes the press and release points, and the release
 * applies an impulse along their difference, scaled by intensity and capped on its dominant
 * horizontal axis. Hitting a wall or cupcake while moving spawns an explosion effect facing the
 * contact normal and a two-pulse camera shake. Pressing resets the combo in GameplayManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CookieManager : MonoBehaviour
{
    [SerializeField]
    private  float intensity;
    [SerializeField]
    private float maxSpeed;
    [SerializeField]
    private GameObject particleExplosion;
    [SerializeField]
    private CameraShaking cameraShaking;
    [SerializeField]
    private GameplayManager gameplayManager;


    private Rigidbody rigidbody;
    private Vector3 initialPosition;
    private Vector3 finalPosition;
    private Vector3 originalPosition;
    /// <summary>
    /// Set on the first flick; OnDisable puts the cookie back at its start position only after
    /// that.
    /// </summary>
    private bool initialized;
    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        rigidbody.maxAngularVelocity = 2;
        originalPosition = transform.position;
    }

    private void OnDisable()
    {
        if (initialized)
        {
            while(transform.position != originalPosition)
            {
                transform.position = originalPosition;
            }
        }
               
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    void mooveCookie()
    {
        initialized = true;
        // A flick is ignored while the cookie still moves at speed 2 or more.
        if (rigidbody.velocity.magnitude < 2)
        {
            Vector3 force = (finalPosition - initialPosition) * intensity;
            // div scales the whole vector so the larger of |x| and |z| becomes maxSpeed while the
            // direction is kept, e.g. force (10, 0, 4) with maxSpeed 5 gives div 2 and impulse (5,
            // 0, 2). If neither axis exceeds maxSpeed the force is applied unchanged.
            float div = 1;
            if (force.x > maxSpeed && force.x >= Mathf.Abs(force.z))
            {
                div = force.x / maxSpeed;
            }
            else if (force.x < -maxSpeed && -force.x >= Mathf.Abs(force.z))
            {
                div = -force.x / maxSpeed;
            }
            else if (force.z > maxSpeed && force.z > Mathf.Abs(force.x))
            {
                div = force.z / maxSpeed;
            }
            else if (force.z < -maxSpeed && -force.z > Mathf.Abs(force.x))
            {
                div = -force.z / maxSpeed;
            }

            rigidbody.AddForce((force) / div, ForceMode.Impulse);
        }
        
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag == "Wall" || collision.transform.tag == "Cupcake")
        {
            
            // The 0.02 threshold on x or z skips effects for contacts made while nearly at rest.
            if (rigidbody.velocity.x > 0.02 || rigidbody.velocity.x < -0.02 || rigidbody.velocity.z > 0.02 || rigidbody.velocity.z < -0.02)
            {
                GameObject obj=Instantiate(particleExplosion, collision.GetContact(0).point,collision.transform.rotation);

                // Turns the effect so its forward axis lines up with the contact normal.
                obj.transform.rotation = Quaternion.FromToRotation(obj.transform.forward, collision.GetContact(0).normal) * obj.transform.rotation;
                obj.GetComponent<ParticleSystem>().Play();
                StartCoroutine(DestructVFX(obj));
                cameraShaking.GetShake(2);
            }
            
        }
    }

    public void getInitialPosition(Vector3 pos )
    {
        initialPosition = pos;
        gameplayManager._resetDonutCombo();
    }
    public void getFinalPosition(Vector3 pos)
    {
        finalPosition = pos;
        mooveCookie();
    }

    IEnumerator DestructVFX(GameObject obj)
    {
        yield return new WaitForSeconds(obj.GetComponent<ParticleSystem>().main.duration);
        Destroy(obj);
    }
}
