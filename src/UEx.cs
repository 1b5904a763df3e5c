using UnityEngine;

namespace UEx
{
    public static class UnityExtensions
    {
        public static Vector3 WithY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        public static Vector3 WithZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }

        public static Vector2 WithY(this Vector2 v, float y)
        {
            return new Vector2(v.x, y);
        }

        /// <summary>
        /// The height the body reaches after the impulse: y + v*v / 2g, v = impulse.y / mass.
        /// </summary>
        public static float EstimatedHeightForImpuse(this Rigidbody rb, Vector3 impulse)
        {
            float v = impulse.y / rb.mass;
            return rb.transform.position.y + v * v / (2 * Mathf.Abs(Physics.gravity.y));
        }
    }
}
