using UnityEngine;

namespace PlatformerCharacter
{
    /// <summary>
    /// Follows player with offset on Z and Y
    /// </summary>
    public class FollowPlayerSmoothed : MonoBehaviour
    {
        [SerializeField] Transform playerTransform;
        [SerializeField] float followSpeed;
        [SerializeField] float desiredSmoothTime;
        [SerializeField] float maxHeightDifference;
        PlatformerCharacterController characterController;
        Vector3 vel;

        private void Start()
        {
            characterController = playerTransform.GetComponentInParent<PlatformerCharacterController>();
        }

        private void LateUpdate()
        {
            float currentY;
            float heightDifference = playerTransform.position.y - transform.position.y;

            // Follows the player's height exactly on the ground or while climbing. In the air the
            // height is held until it drifts past maxHeightDifference.
            if (characterController.IsGrounded || characterController.GravityMode.Equals(PlatformerCharacterController.GravityModes.Climbing))
                currentY = playerTransform.position.y;
            else if (Mathf.Abs(heightDifference) > maxHeightDifference)
            {
                // The clamp turns the difference into a direction once it is past ±1, then moves
                // by the excess over the limit. With a limit of 2, a gap of 3 moves Y up by 1 and
                // a gap of -3 moves it down by 1.
                currentY = transform.position.y + (Mathf.Clamp(heightDifference, -1, 1) * (Mathf.Abs(heightDifference) - maxHeightDifference));
            }
            else
                currentY = transform.position.y;

            Vector3 newPlayerPos = new Vector3(playerTransform.position.x, currentY, playerTransform.position.z);
            // followSpeed caps how fast SmoothDamp can move, so large jumps still catch up at a
            // limited speed.
            transform.position = Vector3.SmoothDamp(transform.position, newPlayerPos, ref vel, desiredSmoothTime, followSpeed);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawSphere(playerTransform.position, 0.05f);
            Gizmos.DrawSphere(transform.position, 0.05f);
        }
    }
}
