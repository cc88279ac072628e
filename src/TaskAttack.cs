/*
 * Drives an enemy's attack as a behaviour-tree leaf that reports RUNNING on every evaluation. Each
 * tick reads the blackboard "target" and, once the enemy can attack or already is, slows the nav
 * agent, steps the attack loop and turns the enemy by hand toward the target. The loop closes to
 * attack range while enemy.attackCooldown counts down, then fires a kick or attack trigger that
 * resets it.
 */
using System.Collections.Generic;
using BehaviorTree;
using UnityEngine;
using UnityEngine.AI;

public class TaskAttack : Node
{
    private PlatformerEnemySystem.EnemyBehaviour enemy;
    private Transform transform;
    private NavMeshAgent agent;
    private PlatformerEnemySystem.EnemyStats stats;
    private Animator animator;
    private EnemyAnimatorHelper animatorHelper;

    private int currentAttackIndex;
    private int attacksAfterSecondaryAttack;

    /// <summary>
    /// Scaling by (1, 0, 1) drops the vertical component so direction math stays on the ground
    /// plane.
    /// </summary>
    private Vector3 multiplierToMake2D = Vector3.right + Vector3.forward;
    private List<float> attackCooldownDurations = new List<float>();

    public TaskAttack(PlatformerEnemySystem.EnemyBehaviour enemy)
    {
        this.enemy = enemy;

        transform = enemy.transform;
        agent = enemy.GetComponent<NavMeshAgent>();
        animator = enemy.animator;
        animatorHelper = enemy.animatorHelper;
        stats = enemy.stats;

        // A random starting count staggers when each enemy's first secondary attack comes.
        attacksAfterSecondaryAttack = Random.Range(0, (int)stats.secondaryAttackFrequency + 1);
        attackCooldownDurations.Add(1 / stats.attackSpeed);
        attackCooldownDurations.Add(1 / stats.attackSpeed);
    }

    public override NodeState Evaluate()
    {
        Vector3 target = (Vector3)GetData("target");

        if (!enemy.CanAttack(target) && !enemy.IsAttacking())
        {
            state = NodeState.RUNNING;
            return state;
        }

        enemy.state = PlatformerEnemySystem.EnemyState.Attacking;

        var targetDirection = Vector3.Scale(target - transform.position, multiplierToMake2D);

        agent.speed = enemy.stats.movementSpeed * GlobalCombatManager.Instance.enemyAttackMovementSpeedModifier;
        AttackLoop(target);

        // Zeroing angular speed leaves rotation to the manual turn below.
        agent.angularSpeed = 0f;
        enemy.RotateTowardsDirection(targetDirection, stats.attackRotationSpeedModifier);

        if (GameManager.Instance.Debug && enemy.debug)
        {
            Debug.Log($"AttackTarget Behaviour: {enemy.name} Attacking {enemy.playerDetection.Target.name}");
        }

        state = NodeState.RUNNING;
        return state;
    }

    private void AttackLoop(Vector3 target)
    {
        if (enemy.AttackIsOffCooldown())
        {
            if (enemy.PlayerTooClose())
            {
                StartKick();
                return;
            }

            NextAttackIndex(out currentAttackIndex);
            StartAttack(currentAttackIndex);
        }
        else
        {
            Attacking(target);
            enemy.attackCooldown -= Time.deltaTime;
        }

    }
    private void Attacking(Vector3 target)
    {
        var targetDirection = Vector3.Scale(target - transform.position, enemy.MultiplierToMake2D);
        // Backs off from the target along the flattened direction, so the agent stops at attack
        // range rather than on the target.
        var attackPosition = target - targetDirection.normalized * enemy.CorrectAttackDistance;
        agent.SetDestination(attackPosition);
    }

    private void NextAttackIndex(out int attack)
    {
        // With frequency 2 and a count of 0, two primary attacks raise it to 2, then the next call
        // picks the secondary and resets it.
        if (attacksAfterSecondaryAttack >= stats.secondaryAttackFrequency)
        {
            attack = 1;
            attacksAfterSecondaryAttack = 0;
        }
        else
        {
            attack = 0;
            attacksAfterSecondaryAttack++;
        }
    }

    private void StartAttack(int attackIndex)
    {
        animator.SetTrigger(animatorHelper.animIDsAttack[attackIndex]);
        // Jitters the cooldown by ±25%: an attackSpeed of 2 gives 0.5 s, drawn from 0.375 to 0.625
        // s.
        enemy.attackCooldown = attackCooldownDurations[attackIndex] * Random.Range(0.75f, 1.25f);
    }

    private void StartKick()
    {
        animator.SetTrigger(animatorHelper.animIDKick);
        enemy.attackCooldown = GlobalCombatManager.Instance.kickCooldown;
    }
}
