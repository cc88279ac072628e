// Replaces the Scivolo Character Controller's GroundDetector and GroundInfo (third-party code that
// cannot be had): looks a short way below the capsule for the ground.
using UnityEngine;

namespace DorlaBex.ScivoloCharacterController
{
    public struct GroundInfo
    {
        public Collider collider;
        /// <summary>The ground's slope is walkable.</summary>
        public bool isOnFloor;
    }

    [RequireComponent(typeof(CharacterCapsule))]
    public class GroundDetector : MonoBehaviour
    {
        [Header("Ground")]
        [SerializeField] private float groundCheckDistance = 0.1f;
        [SerializeField] private float maxFloorAngle = 45f;
        [SerializeField] private LayerMask groundLayers = Physics.DefaultRaycastLayers;

        /// <summary>
        /// Casts down from the centre of the capsule's lower sphere, so it finds a collider at most
        /// groundCheckDistance below the capsule's bottom.
        /// </summary>
        public bool DetectGround(out GroundInfo groundInfo)
        {
            var capsule = GetComponent<CharacterCapsule>();
            groundInfo = new GroundInfo();
            if (!Physics.Raycast(capsule.LowerCenter, -transform.up, out RaycastHit hit, capsule.Radius + groundCheckDistance,
                groundLayers, QueryTriggerInteraction.Ignore))
                return false;

            groundInfo.collider = hit.collider;
            groundInfo.isOnFloor = Vector3.Angle(hit.normal, transform.up) <= maxFloorAngle;
            return true;
        }
    }
}
