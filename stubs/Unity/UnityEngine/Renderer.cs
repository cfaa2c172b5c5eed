// Stand-in for UnityEngine's Renderer, Material, Shader, Rigidbody and ForceMode: values are kept,
// nothing is drawn; a Rigidbody's angular velocity follows the torque it is given, capped.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal Material() { }
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float v) ? v : 0f;
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>This renderer's own material (made on first use, as Unity's).</summary>
        public Material material { get => mat ??= new Material(); set => mat = value; }
    }

    public enum ForceMode { Force = 0, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>Continuous torque in local axes for this frame (unit mass and inertia).</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            var w = angularVelocity + transform.rotation * torque * Time.deltaTime;
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }
    }
}
