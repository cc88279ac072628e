using System.Collections.Generic;
using BehaviorTree;
using PlatformerWeaponSystem;

namespace PlatformerEnemySystem
{
    /// <summary>
    /// Chases and attacks the target while there is one, goes to look where it last saw or heard
    /// the player, otherwise walks back home. It declares no Start, so BehaviourTree.Start builds
    /// the tree.
    /// </summary>
    public class CoolGuyBT : BehaviourTree
    {
        private EnemyBehaviour enemy;

        protected override Node SetupTree()
        {
            enemy = GetComponent<EnemyBehaviour>();
            GetComponent<WeaponManager>().weaponInfo = enemy.stats.weapon;
            // Nothing else places the enemy, so where it stands in the scene becomes its home.
            enemy.InitialPlacement = enemy.transform.position;

            return new Selector(new List<Node>
            {
                new Sequence(new List<Node>
                {
                    new TaskCheckTarget(enemy),
                    new TaskGoToTarget(enemy),
                    new TaskAttack(enemy)
                }),
                new TaskInspect(enemy),
                new TaskReturnHome(enemy)
            });
        }

        /// <summary>
        /// The tree pauses while the enemy is dead or disabled, and once the player is dead.
        /// </summary>
        public override bool Check()
        {
            return enemy.state != EnemyState.Dead
                && enemy.state != EnemyState.Disabled
                && !enemy.PlayerIsDead();
        }
    }
}
