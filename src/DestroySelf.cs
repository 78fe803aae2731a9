using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Destroys its own GameObject after a delay.
/// </summary>
public class DestroySelf : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    /// <summary>
    /// val is in seconds.
    /// </summary>
    public void destroySelf(float val)
    {
        StartCoroutine(destroySelff(val));
    }

    IEnumerator destroySelff(float val)
    {
        yield return new WaitForSeconds(val);
        Destroy(gameObject);
    }
}
