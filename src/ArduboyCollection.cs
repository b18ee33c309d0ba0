/*
 * Lines the consoles up along world x, Distance apart, and treats the one whose target x is zero
 * as the shown console. Switching left or right shifts every target by Distance, or wraps the
 * whole row. Each container then slides toward its target every frame and hides itself once it
 * settles off centre. The collection eases back from the camera on focus, which RESUME and
 * STOP_START trigger, and ArduboyController reads currentArduboyIndex to pick the active console.
 */
using System.Collections;
using Solretor.Events;
using UnityEngine;

public class ArduboyCollection : Singleton<ArduboyCollection>, EventListener<GameEvent>
{
    public int DefaultIndex = 0;
    /// <summary>
    /// Kept between 0 and Arduboys.Length - 1 by the wrap-around in the switch methods, and it
    /// matches the console whose target x is 0.
    /// </summary>
    public int currentArduboyIndex { get; private set; }
    private Vector3 rotationPivot;
    private bool focusView = false;
    private const float focusDist = 1.5f;
    private Vector3 defaultPos;

    /// <summary>
    /// time to swing from one arduboy to the next
    /// </summary>
    public float stepTime = 1f;

    /// <summary>
    /// distance between arduboys
    /// </summary>
    public float Distance = 20f;

    [System.Serializable]
    public class ArduboyContainer
    {
        public GameObject gameObject;

        public ArduboyContainer(GameObject gameObject, float xPosition = 0f)
        {
            this.gameObject = gameObject;
            this.xPosition = xPosition;

        }
        public float xPosition { get; set; }
        private bool isLerping;
        /// <summary>
        /// assumes that the arduboy gameobject will always have a controller
        /// </summary>
        private ArduboyController _controller;
        public ArduboyController controller
        {
            get
            {
                // Found on first use among the console's children and cached; Unity's null check
                // also repeats the search if the cached controller was destroyed.
                if (!_controller)
                {
                    _controller = gameObject.GetComponentInChildren<ArduboyController>();
                }
                return _controller;
            }
        }
        public void onUpdate()
        {
            // Being within 0.01 units of the target counts as arrived.
            isLerping = Mathf.Abs(gameObject.transform.position.x - xPosition) > 0.01f;

            if (isLerping)
            {
                // Eases a fraction of the remaining gap each frame on unscaled time, so slides
                // continue even when Time.timeScale is zero; at 60 fps about a tenth of the gap
                // (6/60) is covered per frame.
                gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, new Vector3(xPosition, gameObject.transform.position.y, gameObject.transform.position.z), Time.unscaledDeltaTime * 6);
            }
            else
            {
                // A settled console away from centre is deactivated; it still gets onUpdate
                // because the collection, not the console, calls it.
                if (gameObject.activeInHierarchy && xPosition != 0f)
                {
                    gameObject.SetActive(false);
                }
            }

            // The console targeted at zero is activated at once, so it stays visible for its whole
            // slide in. These exact comparisons rely on targets being sums of Distance that land
            // exactly on zero, as whole-number spacings such as 20 do.
            if (xPosition == 0f)
            {
                gameObject.SetActive(true);
            }
        }

        public void onImmediateUpdate()
        {
            // Snaps to the target with no easing; Start uses this for the first layout.
            gameObject.transform.position = new Vector3(xPosition, gameObject.transform.position.y, gameObject.transform.position.z);
        }
    }

    public ArduboyContainer[] Arduboys;

    private void Start()
    {
        // Focus offsets are measured from this starting position.
        defaultPos = transform.position;
        rotationPivot = Camera.main.transform.position;

        float x = 0f;
        // Container i gets x = i * Distance, e.g. three consoles 20 apart sit at 0, 20 and 40, so
        // index 0 starts centred.
        foreach (ArduboyContainer container in Arduboys)
        {
            container.xPosition = x;
            x += Distance;
            container.onImmediateUpdate();
        }

        this.EventStartListening();
    }

    new void OnDestroy()
    {
        base.OnDestroy();
        this.EventStopListening();
    }

    void Update()
    {
        foreach (ArduboyContainer container in Arduboys)
        {
            container.onUpdate();
        }

        if (focusView)
        {
            // Eases toward a point focusDist behind the start using scaled time, unlike the
            // console slides.
            transform.position = Vector3.Lerp(transform.position, defaultPos + Vector3.back * focusDist, Time.deltaTime * 5);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, defaultPos, Time.deltaTime * 5);
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            SwitchToLeft();
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            SwitchToRight();
        }
    }

    public void Focus()
    {
        focusView = true;
    }

    public void UnFocus()
    {
        focusView = false;
    }

    /// <summary>
    /// shift everyone to the right
    /// </summary>
    public void SwitchToLeft()
    {
        // At the first console this wraps to the last by pulling the whole row left: with three
        // consoles at 0, 20 and 40, each loses 40, giving -40, -20 and 0.
        if (currentArduboyIndex == 0)
        {
            currentArduboyIndex = Arduboys.Length - 1;

            for (int i = 0; i < Arduboys.Length; i++)
            {
                ArduboyContainer container = Arduboys[i];
                container.xPosition -= (Arduboys.Length - 1) * (Distance);
            }

            return;
        }

        currentArduboyIndex--;

        // Otherwise the row moves right one step, e.g. -40, -20, 0 becomes -20, 0, 20 while the
        // index drops from 2 to 1.
        foreach (ArduboyContainer container in Arduboys)
        {
            container.xPosition += Distance;
        }
    }

    public void SwitchToRight()
    {
        // At the last console this wraps to the first by pushing the row right by (Length - 1) *
        // Distance, e.g. -40, -20, 0 goes back to 0, 20, 40.
        if (Mathf.Abs(currentArduboyIndex) == Arduboys.Length - 1)
        {
            currentArduboyIndex = 0;

            for (int i = 0; i < Arduboys.Length; i++)
            {
                ArduboyContainer container = Arduboys[i];
                container.xPosition += (Arduboys.Length - 1) * (Distance);
            }

            return;
        }

        currentArduboyIndex++;
        foreach (ArduboyContainer container in Arduboys)
        {
            container.xPosition -= Distance;
        }
    }

    /// <summary>
    /// Waits delay seconds, then instantiates a copy of the given object if it is not null; the
    /// copy is not stored.
    /// </summary>
    IEnumerator instantiateArduboy(GameObject arduboy, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (arduboy != null)
        {
            Instantiate(arduboy);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
    }

    public void OnEvent(GameEvent e)
    {
        // Both events move the view to its focus position.
        if (e.type == GameEvent.Type.RESUME || e.type == GameEvent.Type.STOP_START)
        {
            Focus();
        }
    }
}
