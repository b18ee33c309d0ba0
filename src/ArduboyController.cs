/*
 * Keeps a name-keyed table of button data for one console and moves every button each frame toward
 * its pressed or released position. ArduboyButton components call PressButton every frame they are
 * down. A press lasts only until a later frame's update clears it, so GetButton reports a button
 * as down only while presses keep arriving. The static current points to the controller most
 * recently enabled, or to the console the collection has centred when Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArduboyController : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField]
    protected ArduboyButton[] Buttons;

    /// <summary>
    /// Static and shared across consoles, so one controller at a time answers through current.
    /// </summary>
    public static ArduboyController current { get; private set; }

    protected Dictionary<string, ArduboyButtonData> buttonDictionary;

    void OnEnable()
    {
        if (gameObject.activeInHierarchy)
        {
            current = this;
        }
    }

    protected virtual void Start()
    {
        // Requires the ArduboyCollection singleton to exist, and takes the controller of the
        // centred console.
        current = Singleton<ArduboyCollection>.Instance.Arduboys[Singleton<ArduboyCollection>.Instance.currentArduboyIndex].controller;
        if (current == null)
        {
            current = this;
        }
        else
        {
            if (!current.gameObject.activeInHierarchy)
            {
                current = this; //if it is not active in the hierarchy, it means its a prefab and hasnt yet been disabled.
            }
        }

        // Built in Start, so PressButton must not be called before Start has run.
        this.buttonDictionary = new Dictionary<string, ArduboyButtonData>();

        if (Buttons != null && Buttons.Length > 0)
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                // Assigned buttons are added by name; two with the same name make Dictionary.Add
                // throw ArgumentException.
                buttonDictionary.Add(Buttons[i].ButtonName, new ArduboyButtonData(Buttons[i].transform));
            }
        }
        else
        {
            Debug.LogWarning("Automatically assigned buttons for Arduboy controller since you did not manually set them");
            List<ArduboyButton> foundButtons = new List<ArduboyButton>();


            foreach (var button in GetComponentsInChildren<ArduboyButton>())
            {
                foundButtons.Add(button);
                // Found buttons with a repeated name keep the first entry and only log a warning.
                if (buttonDictionary.ContainsKey(button.ButtonName))
                {
                    Debug.LogWarning("You have a duplicate button in this controller: " + gameObject.name);
                }
                else
                {
                    buttonDictionary.Add(button.ButtonName, new ArduboyButtonData(button.transform));
                }

                // After the loop, Buttons lists every child button found, including any with
                // repeated names that were left out of the table.
                this.Buttons = foundButtons.ToArray();
            }
        }
    }

    protected virtual void Update()
    {
        foreach (var kv in buttonDictionary)
        {
            kv.Value.OnUpdate();
        }
    }

    /// <summary>
    /// press a button on the arduboy: flashy lights in most cases
    /// </summary>
    public void PressButton(string name)
    {
        ArduboyButtonData d;
        // An unknown name only logs; no entry is created for it.
        if (buttonDictionary.TryGetValue(name, out d))
        {
            d.pressed = true;
        }

        else
        {
            Debug.Log("failed to find button: " + name);
        }
    }

    /// <summary>
    /// Check if the player is "AUTHORITATIVELY" holding a button
    /// </summary>
    public bool GetButton(string name)
    {
        if (buttonDictionary != null)
        {
            if (buttonDictionary.Count > 0)
            {
                ArduboyButtonData d;
                if (buttonDictionary.TryGetValue(name, out d))
                {
                    // Returns pressed only, so a button held through PressAndHold counts as down
                    // only in the frame it was pressed.
                    return d.pressed;
                }
                else
                {
                    Debug.LogWarning("Cannot find button named: " + name + " but you are trying to access it");
                    return false;
                }
            }
        }
        // Returns false before Start has built the table, or when the table is empty.
        return false;
    }
}

/// <summary>
/// Moves one button transform between a released and a pressed position and tracks whether the
/// button was pressed this frame.
/// </summary>
public class ArduboyButtonData
{
    protected int lastPressFrameCount = 0;
    protected bool _pressed = false;
    protected Vector3 releasedPos;
    protected Vector3 pressedPos;
    protected const float travelSpeed = 15f;
    /// <summary>
    /// Default travel of 0.1 units; the field initialiser runs before the constructor reads it.
    /// </summary>
    private float myTravelDist = 0.1f;

    public ArduboyButtonData(Transform buttonTransform)
    {
        transform = buttonTransform;
        releasedPos = transform.localPosition;
        // The pressed position is travelDist below the released one in the parent's space, since
        // both are local positions.
        pressedPos = releasedPos + Vector3.down * travelDist;
    }

    public bool pressed
    {
        get
        {
            return _pressed;
        }

        set
        {
            if (value)
            {
                lastPressFrameCount = Time.frameCount;
            }

            _pressed = value;
        }
    }

    public Transform transform { get; protected set; }

    public float travelDist
    {
        get
        {
            return myTravelDist;
        }

        set
        {
            myTravelDist = value;

            // Re-reads the current local position as the released one, so it should be set while
            // the button is at rest.
            releasedPos = transform.localPosition;
            pressedPos = releasedPos + Vector3.down * travelDist;
        }
    }

    public bool hold { get; protected set; }

    public virtual void PressAndHold()
    {
        hold = true;
        pressed = true;
    }

    public virtual void Release()
    {
        pressed = false;
        hold = false;
    }

    public virtual void OnUpdate()
    {
        Debug.DrawLine(transform.position, transform.position + transform.up * 5f);
        // Moves a fixed share of the remaining gap each frame on unscaled time: at 60 fps that is
        // 15/60, a quarter of the gap.
        transform.localPosition = Vector3.Lerp(transform.localPosition, (pressed || hold) ? pressedPos : releasedPos, Time.unscaledDeltaTime * travelSpeed);

        // Keeps a press made earlier in this frame and clears it in any later frame unless
        // PressButton renews it.
        if (Time.frameCount > lastPressFrameCount)
            pressed = false;
    }
}
