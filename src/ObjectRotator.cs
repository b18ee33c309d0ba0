/*
 * Lets the user drag the mouse to spin this object; once released, it eases back to identity
 * rotation. A drag begins either by clicking the object's own collider through OnMouseDown, or by
 * pressing on a spot where a 50-unit raycast against cullingMask hits nothing. It ends when the
 * button is released.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    [SerializeField] private float _sensitivity;
    private Vector3 _mouseReference;
    private Vector3 _mouseOffset;
    private Vector3 _rotation;
    public LayerMask cullingMask;


    private bool _isRotating;


    Camera mainCam;
    Vector3 targetRotation;

    void Start()
    {


        _rotation = Vector3.zero;


        mainCam = Camera.main;


    }

    void Update()
    {
        detectInput();

        // if rotating, update rotation to mouse drag
        if (_isRotating)
        {
            // Vertical mouse motion tilts the object around x and horizontal motion turns it
            // around y; deltaTime keeps the speed independent of frame rate.
            transform.Rotate(new Vector3(Input.GetAxis("Mouse Y"), -Input.GetAxis("Mouse X"), 0f) * Time.deltaTime * _sensitivity);
        }

        else
        {
            // Each frame moves a fraction deltaTime*2 of the remaining way back to identity. At 60
            // fps this is about 0.033, so the return slows as it nears the rest pose.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, Time.deltaTime * 2.0f);
        }
        

    }

    // rotate when object clicked
    void OnMouseDown()
    {
        Debug.Log("mouseDown");
        // while mouse button down, object is rotating
        _isRotating = true;
        // store current mouse position in screen space
        _mouseReference = Input.mousePosition;
    }

    // stop rotating when released
    void OnMouseUp()
    {
        _isRotating = false;
    }

    void detectInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A hit means the press landed on something in cullingMask, and then no drag starts
            // here.
            if (SceneObjectRaycast(Input.mousePosition).collider == null)
            {
                // while mouse button down, object is rotating
                _isRotating = true;
                // store current mouse position in screen space
                _mouseReference = Input.mousePosition;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            _isRotating = false;
        }
    }

    RaycastHit SceneObjectRaycast(Vector2 screenCoord)
    {
        Ray ray = mainCam.ScreenPointToRay(screenCoord);
        RaycastHit hit;
        // The distance is limited to 50 units; a miss leaves hit with a null collider, which the
        // caller tests.
        Physics.Raycast(ray.origin, ray.direction, out hit, 50, cullingMask.value);
        Debug.DrawRay(ray.origin, ray.direction * 100, hit.collider != null ? Color.red : Color.green);
        return hit;
    }
}
