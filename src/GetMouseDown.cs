/*
 * Turns a mouse press and release on this object's collider into world points for CookieManager,
 * which flicks the cookie along the line between them.
 */
using UnityEngine;

public class GetMouseDown : MonoBehaviour
{
    [SerializeField]
    private Camera camera3D;
    [SerializeField]
    private CookieManager cookieManager;

    private Vector3 initialPosition;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnMouseDown()
    {
        Ray ray = camera3D.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Casts only against this collider within 100 units; a release off the collider sends
        // nothing, so no flick happens.
        if (GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
        {
            
            initialPosition = hit.point;
            cookieManager.getInitialPosition(initialPosition);
        }
    }
    void OnMouseUp()
    {
        Ray ray = camera3D.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
        {
            cookieManager.getFinalPosition(hit.point);
        }
    }
}
