/*
 * Turns a pointer press on a console button into a stream of per-frame presses sent to the
 * ArduboyController found among its parents. A pointer-down sets pressed, which stays set until
 * the left mouse button is released anywhere. While the button is pressed or held, every Update
 * forwards its name to PressButton. Lock and Unlock suspend this, and hold lets other code keep
 * the button down without the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Push buttons on the Arduboy Model
/// </summary>
public class ArduboyButton : MonoBehaviour, IPointerDownHandler
{
    [Tooltip("name of the button")] public string ButtonName;
    protected ArduboyController controller;

    public bool pressed;
    private const float travelSpeed = 15f;
    protected int lastPressFrameCount { get; private set; }

    [SerializeField] protected AudioClip pointerDownClip;
    [SerializeField] protected AudioClip pointerUpClip;

    protected Vector3 releasedPosition;
    public Vector3 travelPosition;


    Vector3 pressedPosition
    {
        get
        {
            return releasedPosition + travelPosition;
        }
    }

    private void Start()
    {
        releasedPosition = transform.localPosition;
    }

    void OnEnable()
    {
        // An empty ButtonName falls back to the GameObject's name, which is the key the controller
        // uses for this button.
        if (string.IsNullOrEmpty(ButtonName))
        {
            ButtonName = gameObject.name;
        }
        // Resolved on each enable; a button with no ArduboyController above it throws when Update
        // tries to forward a press.
        controller = GetComponentInParent<ArduboyController>();
    }

    protected bool locked = false;

    void Update()
    {
        if (!locked)
        {
            // This check runs before forwarding, so the frame the mouse goes up sends no press
            // unless hold is set.
            if (pressed && Input.GetMouseButtonUp(0))
            {
                Debug.Log("up");
                pressed = false;
                if (pointerUpClip)
                {
                    Singleton<AudioManager>.Instance.PlayClip(pointerUpClip);
                }
            }

            if (pressed || hold)
            {
                // Repeated every frame because the controller clears a press once a later frame's
                // update runs.
                controller.PressButton(ButtonName);

            }
        }
    }

    public bool hold = false;

    public void Hold()
    {
        hold = true;
    }

    /// <summary>
    /// Clears only hold; pressed is left to the mouse-up check in Update.
    /// </summary>
    public void Release()
    {
        hold = false;
        if (pointerUpClip)
        {
            Debug.Log("RELEASE");
            Singleton<AudioManager>.Instance.PlayClip(pointerUpClip);
        }
    }

    public void Lock()
    {
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
        // A mouse-up that came while locked still ends the press.
        pressed = pressed && Input.GetMouseButton(0);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        if (pointerDownClip)
        {
            Singleton<AudioManager>.Instance.PlayClip(pointerDownClip);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        // The gizmo shows the travel offset from the button's current world position.
        Gizmos.DrawLine(transform.position, transform.position + travelPosition);
        Gizmos.DrawWireSphere(transform.position + travelPosition, 0.1f);
        Gizmos.DrawWireSphere(transform.position, 0.1f);
    }
}
