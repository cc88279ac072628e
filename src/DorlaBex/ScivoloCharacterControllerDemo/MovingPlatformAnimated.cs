/*
 * Measures how far this object moved and turned during the last frame, so other code can read that
 * motion. Update compares the current pose with the pose it stored on the previous frame, then
 * stores the current pose. GetDeltaPositionAndRotation returns the values from the most recent
 * Update.
 */
using UnityEngine;

namespace DorlaBex.ScivoloCharacterControllerDemo
{
    public class MovingPlatformAnimated : MonoBehaviour
    {
        private Vector3 deltaPosition;
        private Quaternion deltaRotation;

        private Vector3 lastPosition;
        private Quaternion lastRotation;
        
        void Update()
        {
            // lastPosition starts at Vector3.zero, so the first frame's delta is the object's
            // whole position.
            deltaPosition = transform.position - lastPosition;
            // Right-multiplying by the inverse gives a world-space delta: deltaRotation *
            // lastRotation equals the current rotation.
            deltaRotation = transform.rotation *  Quaternion.Inverse(lastRotation);
            lastPosition = transform.position;
            lastRotation = transform.rotation;
        }

        public void GetDeltaPositionAndRotation(out Vector3 deltaPosition, out Quaternion deltaRotation)
        {
            deltaPosition = this.deltaPosition;
            deltaRotation = this.deltaRotation;
        }
    }
}
