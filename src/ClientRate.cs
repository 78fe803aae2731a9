/*
 * Mirrors an integer rating onto the Slider on the same object; the Slider clamps it to its own
 * range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClientRate : MonoBehaviour
{
    private Slider Slider;
    void Awake()
    {
        Slider = GetComponent<Slider>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setRate(int value)
    {
        Slider.value = value;
    }
}
