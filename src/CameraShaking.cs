/*
 * Drives a camera shake through the Animator on the same object: GetShake sets the "Zooming" bool,
 * waits zoomTransition seconds, then fires the "Shake" trigger once per count, ShakeAnimation
 * seconds apart, and clears "Zooming" after the last one. Overlapping calls run their coroutines
 * side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShaking : MonoBehaviour
{
    [SerializeField]
    private float zoomTransition;
    [SerializeField]
    private float ShakeAnimation;
    private Camera camera;
    private float defaultSize;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GetShake(int amount)
    {
        StartCoroutine(zoom(amount));
    }

    IEnumerator zoom(int amount)
    {
        animator.SetBool("Zooming", true);
        yield return new WaitForSeconds(zoomTransition);
        StartCoroutine(ShakingCamera(amount));
    }
    IEnumerator ShakingCamera(int amount)
    {
        // Decrementing before the check means amount 2 fires two shakes, while 0 or less still
        // fires one and then ends the zoom.
        amount--;
        animator.SetTrigger("Shake");
        yield return new WaitForSeconds(ShakeAnimation);
        animator.ResetTrigger("Shake");
        if (amount > 0)
        {
            StartCoroutine(ShakingCamera(amount));
        }
        else
        {
            animator.SetBool("Zooming", false);
        }
    }
}
