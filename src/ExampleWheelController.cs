/*
 * Spins a wheel's rigidbody with the arrow keys and passes its spin rate to a shader. In each
 * frame, Up adds negative x torque and Down adds positive, with Up winning when both are held. The
 * x angular velocity is negated, divided by 100 and clamped to ±0.25 before it is written to
 * _MotionAmount; for example -50 rad/s gives 0.5, which is clamped to 0.25.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    // 加速度
    public float acceleration;
    // 车轮子的Renderers
    public Renderer motionVectorRenderer;
    // 刚体
    private Rigidbody m_Rigidbody;

    void Start()
    {
        // 加载刚体组件
        m_Rigidbody = GetComponent<Rigidbody>();
        // 设置最大角速度为100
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

        var speed = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(speed, -0.25f, 0.25f));
        }
    }

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
