using PlatformerEnemySystem;
using UnityEngine;

namespace PlatformerCharacter
{
    /// <summary>
    /// A trigger on an enemy that offers the player a critical strike while standing in it.
    /// </summary>
    public class CriticalStrikeMarker : MonoBehaviour
    {
        [SerializeField] private EnemyBehaviour enemy;

        public Transform TargetTransform => enemy.transform;

        /// <summary>
        /// Only an enemy unaware of the player can be struck: no target, and still patrolling or
        /// inspecting.
        /// </summary>
        public bool CanStrike => enemy.playerDetection.Target == null
            && (enemy.state == EnemyState.Patrolling || enemy.state == EnemyState.Inspecting);

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player") && other.TryGetComponent(out CharacterCombat combat))
            {
                combat.critStrikeTarget = this;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player") && other.TryGetComponent(out CharacterCombat combat) && combat.critStrikeTarget == this)
            {
                combat.critStrikeTarget = null;
            }
        }
    }
}
