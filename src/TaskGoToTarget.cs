using BehaviorTree;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Walks the enemy to attack distance of the target, then turns it to face the target.
/// </summary>
public class TaskGoToTarget : Node
{
    private PlatformerEnemySystem.EnemyBehaviour enemy;
    private Transform transform;
    private NavMeshAgent agent;
    private PlatformerEnemySystem.EnemyStats stats;

    public TaskGoToTarget(PlatformerEnemySystem.EnemyBehaviour enemy)
    {
        this.enemy = enemy;

        transform = enemy.transform;
        agent = enemy.GetComponent<NavMeshAgent>();
        stats = enemy.stats;
    }

    public override NodeState Evaluate()
    {
        Vector3 target = (Vector3)GetData("target");

        // TaskAttack lowers these while attacking, so they are restored for the approach.
        agent.speed = stats.movementSpeed;
        agent.angularSpeed = stats.angularSpeed;

        var targetDirection = Vector3.Scale(target - transform.position, enemy.MultiplierToMake2D);

        if (!enemy.TargetInRange(target, true))
        {
            agent.SetDestination(target - targetDirection.normalized * enemy.CorrectAttackDistance);
            state = NodeState.RUNNING;
            return state;
        }

        if (!enemy.IsFacingTarget(target))
        {
            enemy.RotateTowardsDirection(targetDirection, 1f);
        }

        state = NodeState.SUCCESS;
        return state;
    }
}
