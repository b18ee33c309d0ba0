/*
 * Spins the attached Rigidbody about its local x axis while the Up or Down arrow is held, and each
 * frame passes the spin rate, scaled and clamped, to a shader property on an optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Allows spins up to 100 rad/s, the same 100 that the motion value below divides by.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Example: -25 rad/s about x gives 0.25, which is the clamp limit, so faster spins are cut
        // to ±0.25.
        float motionAmount = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
        }
    }
}
