using UnityEngine;

namespace DorlaBex.ScivoloCharacterController.Internal
{
    public static class Vector3Extensions
    {
        /// <summary>
        /// Faster and simpler than Vector3.magnitude &lt; length
        /// </summary>
        public static bool IsShorterThan(this in Vector3 v, float length)
        {
            // Comparing squared lengths keeps the order because lengths are non-negative. A
            // negative length acts as its absolute value, so -2 compares as 2.
            return Vector3.Dot(v, v) < length * length;
        }

        /// <summary>
        /// Faster and simpler than Vector3.magnitude &lt; w.magnitude
        /// </summary>
        public static bool IsShorterThan(this in Vector3 v, in Vector3 w)
        {
            return Vector3.Dot(v, v) < Vector3.Dot(w, w);
        }

        /// <summary>
        /// Faster and simpler than Vector3.magnitude &gt; length
        /// </summary>
        public static bool IsLongerThan(this in Vector3 v, float length)
        {
            return Vector3.Dot(v, v) > length*length;
        }

        /// <summary>
        /// Faster and simpler than Vector3.magnitude &gt; w.magnitude
        /// </summary>
        public static bool IsLongerThan(this in Vector3 v, in Vector3 w)
        {
            return Vector3.Dot(v, v) > Vector3.Dot(w, w);
        }
    }
}
