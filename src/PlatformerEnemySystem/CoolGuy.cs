using UnityEngine;

namespace PlatformerEnemySystem
{
    /// <summary>
    /// The melee enemy. It declares no Awake, Start or Update, so those of EnemyBehaviour run.
    /// </summary>
    public class CoolGuy : EnemyBehaviour
    {
        private Vector3 home;
        /// <summary>
        /// Where the enemy returns to when it has no target.
        /// </summary>
        public Vector3 Home => home;

        public override Vector3 InitialPlacement
        {
            set
            {
                home = value;
                transform.position = value;
            }
        }
    }
}
