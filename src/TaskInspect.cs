using BehaviorTree;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// With no target, each time the last-seen position moves (a noise, or a target just forgotten)
/// the enemy walks there and looks around for inspectDuration, then fails so it returns home.
/// </summary>
public class TaskInspect : Node
{
    private PlatformerEnemySystem.EnemyBehaviour enemy;
    private Transform transform;
    private NavMeshAgent agent;
    private PlatformerEnemySystem.EnemyStats stats;
    private Vector3 lookedAt;

    public TaskInspect(PlatformerEnemySystem.EnemyBehaviour enemy)
    {
        this.enemy = enemy;

        transform = enemy.transform;
        agent = enemy.GetComponent<NavMeshAgent>();
        stats = enemy.stats;
        lookedAt = enemy.playerDetection.TargetsLastSeenPosition;
    }

    public override NodeState Evaluate()
    {
        Vector3 lastSeen = enemy.playerDetection.TargetsLastSeenPosition;

        if (lastSeen != lookedAt)
        {
            lookedAt = lastSeen;
            AudioSourcePool.Instance.PlaySoundAtPosition(transform.position, stats.noticeSound, 1f, 1f);
            enemy.state = PlatformerEnemySystem.EnemyState.Inspecting;
            enemy.inspectTimer = stats.inspectDuration;
            // TaskAttack lowers these while attacking.
            agent.speed = stats.movementSpeed;
            agent.angularSpeed = stats.angularSpeed;
            agent.SetDestination(lastSeen);
        }

        if (enemy.state != PlatformerEnemySystem.EnemyState.Inspecting || enemy.inspectTimer <= 0)
        {
            state = NodeState.FAILURE;
            return state;
        }

        // The wait starts once it stands where it looks.
        if (Vector3.Scale(lookedAt - transform.position, enemy.MultiplierToMake2D).magnitude < 0.1f)
        {
            enemy.inspectTimer -= Time.deltaTime;
        }

        state = NodeState.RUNNING;
        return state;
    }
}
