/*
 * Spins a Rigidbody about its local x axis while the up or down arrow is held, and passes the
 * resulting spin to a material's _MotionAmount property for a motion effect.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);

        // 100 rad/s maps to -1, but the clamp below saturates at ±0.25, reached at 25 rad/s.
        var motionAmount = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
    }
}
