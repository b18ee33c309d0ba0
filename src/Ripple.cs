/*
 * Grows the object's scale with accelerating steps until lifetime runs out, then deactivates it.
 * Start zeroes the scale and moves the object to x = 1000; each enable starts again from the
 * lifetime and ExpansionV it woke with.
 */
using UnityEngine;

public class Ripple : MonoBehaviour
{
    public float ExpansionV;
    public float ExpansionA;
    private Vector3 expansion;
    public float lifetime;
    private float startLifetime, startExpansionV;

    void Awake()
    {
        startLifetime = lifetime;
        startExpansionV = ExpansionV;
    }

    // Use this for initialization
    void Start()
    {
        expansion = new Vector3(0f,0f,0f);
        transform.localScale = expansion;
        transform.position = new Vector3(1000f, 0f, 0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            // With ExpansionA at 0, the scale grows by 0, then V, then 2V per frame, because
            // expansion grows after it is applied.
            transform.localScale += expansion;
            expansion.x += ExpansionV;
            expansion.z += ExpansionV;
            expansion.y += ExpansionV;
            ExpansionV += ExpansionA;
            lifetime -= Time.deltaTime;
            if (lifetime < 0.0f)
            {
                gameObject.SetActive(false);
            }
        }
        
    }

    void OnEnable()
    {
        // Resets first and then runs one growth step at once, so the ripple is already advanced
        // one frame on the frame it is enabled.
        Start();
        lifetime = startLifetime;
        ExpansionV = startExpansionV;
        transform.localScale += expansion;
        expansion.x += ExpansionV;
        expansion.z += ExpansionV;
        expansion.y += ExpansionV;
        ExpansionV += ExpansionA;
        lifetime -= Time.deltaTime;
        if (lifetime < 0.0f)
        {
            gameObject.SetActive(false);
        }
    }
}
