/*
 * Shows the running combo count from GameplayManager, enlarging the text and bursting particles on
 * each hit. If no further hit arrives within three seconds the panel hides and GameplayManager's
 * combo resets to zero, so the combo value is driven from both classes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ComboManager : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ComboText;
    [SerializeField]
    private GameplayManager GameplayManager;
    [SerializeField]
    private ParticleSystem ParticleSystem;
    [SerializeField]
    private StatePlay statePlay;

    private Animator animator;
    private bool isAppeared;
    // Start is called before the first frame update
    void Start()
    {
        animator=GetComponent<Animator>();
        isAppeared = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void changeScore(int donutCombo)
    {
        // On the first hit the panel is shown; the next block then also runs because isAppeared
        // has just become true.
        if (!isAppeared)
        {
            ComboText.transform.localScale = Vector3.one;
            isAppeared = true;
            animator.SetBool("Apparition", true);
            StartCoroutine(Moving());
        }
        if (isAppeared)
        {
            if (donutCombo == 1)
            {
                ComboText.transform.localScale = Vector3.one;
            }
            else if (donutCombo == 3)
            {
                statePlay.playCatHead();
            }
            // Each hit adds 0.02 to the scale, which resets at combo 1; three consecutive hits
            // reach 1.06 (1 + 3 × 0.02).
            ComboText.transform.localScale += new Vector3(0.02f, 0.02f, 0.02f);
            animator.ResetTrigger("Moving");
            ParticleSystem.Play();
            // Cancels the previous three-second timeout and any pending Moving, so every hit
            // restarts both timers.
            StopAllCoroutines();
            StartCoroutine(Moving());
            StartCoroutine(NothingHappened());
        }
        ComboText.text = donutCombo.ToString();
    }
    IEnumerator NothingHappened()
    {
        yield return new WaitForSeconds(3);
        animator.SetBool("Apparition", false);
        GameplayManager._resetDonutCombo();
        isAppeared = false;

    }

    IEnumerator Moving()
    {
        yield return new WaitForSeconds(1.5f);
        animator.SetTrigger("Moving");
        
    }
}
