using BehaviorTree;
using UnityEngine;

/// <summary>
/// Succeeds while the enemy has a target, sharing its position with the rest of the tree. A target
/// out of sight for inspectDuration is forgotten.
/// </summary>
public class TaskCheckTarget : Node
{
    private PlatformerEnemySystem.EnemyBehaviour enemy;

    public TaskCheckTarget(PlatformerEnemySystem.EnemyBehaviour enemy)
    {
        this.enemy = enemy;
    }

    public override NodeState Evaluate()
    {
        var detection = enemy.playerDetection;

        if (detection.Target != null)
        {
            // Seeing the target, or having just taken it, starts the count over.
            if (detection.CanSeePlayer || enemy.state != PlatformerEnemySystem.EnemyState.Attacking)
            {
                enemy.inspectTimer = enemy.stats.inspectDuration;
            }
            else if ((enemy.inspectTimer -= Time.deltaTime) <= 0)
            {
                detection.ForgetPlayer();
            }
        }

        Transform target = detection.Target;

        if (target == null)
        {
            ClearData("target");
            state = NodeState.FAILURE;
            return state;
        }

        // Stored on the parent so the sibling tasks find it.
        parent.SetData("target", target.position);
        enemy.state = PlatformerEnemySystem.EnemyState.Attacking;

        state = NodeState.SUCCESS;
        return state;
    }
}
