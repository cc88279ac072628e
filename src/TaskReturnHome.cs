/*
 * Each evaluation marks the enemy Patrolling, resets its agent's speed from stats and steers it
 * toward Home; it always returns RUNNING, so it never ends by itself.
 */
using BehaviorTree;
using UnityEngine.AI;

/// <summary>
/// With no target the enemy patrols back to its home position.
/// </summary>
public class TaskReturnHome : Node
{
    private PlatformerEnemySystem.CoolGuy enemy;
    private NavMeshAgent agent;
    private PlatformerEnemySystem.EnemyStats stats;

    public TaskReturnHome(PlatformerEnemySystem.EnemyBehaviour enemy)
    {
        // The cast throws InvalidCastException for any enemy that is not a CoolGuy.
        this.enemy = (PlatformerEnemySystem.CoolGuy)enemy;

        agent = enemy.GetComponent<NavMeshAgent>();
        stats = enemy.stats;
    }

    public override NodeState Evaluate()
    {
        enemy.state = PlatformerEnemySystem.EnemyState.Patrolling;
        agent.speed = stats.movementSpeed;
        agent.SetDestination(enemy.Home);

        state = NodeState.RUNNING;
        return state;
    }
}
