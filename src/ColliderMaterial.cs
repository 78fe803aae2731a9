using UnityEngine;

/// <summary>
/// Holds a material for other code to read through GetMaterial.
/// </summary>
public class ColliderMaterial : MonoBehaviour
{
    [SerializeField]
    private Material material;
    
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public Material GetMaterial()
    {
        return material;
    }


}
