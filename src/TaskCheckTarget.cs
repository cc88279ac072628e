using BehaviorTree;
using UnityEngine;

/// <summary>
/// Succeeds while the enemy has a target, sharing its position with the rest of the tree.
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
        Transform target = enemy.playerDetection.Target;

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
