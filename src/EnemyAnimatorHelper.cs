/*
 * Turns the enemy's Animator parameter names into integer IDs once, in Awake, so other code can
 * drive the Animator by ID rather than by string. The fields are plain ints, so they read zero
 * until Awake has run.
 */
using UnityEngine;

public class EnemyAnimatorHelper : MonoBehaviour
{
    public int animIDSpeed;
    public int animIDAttackSpeed;
    public int animIDReaction;
    public int animIDReactTrigger;
    public int animIDDead;
    public int animIDKick;
    /// <summary>
    /// Indexed by attack: 0 regular, 1 secondary.
    /// </summary>
    public int[] animIDsAttack;

    private void Awake()
    {
        AssignAnimationIDs();
    }

    /// <summary>
    /// Each string must match an Animator parameter name exactly.
    /// </summary>
    private void AssignAnimationIDs()
    {
        animIDSpeed = Animator.StringToHash("Speed");
        animIDAttackSpeed = Animator.StringToHash("AttackSpeed");
        animIDReaction = Animator.StringToHash("Reaction");
        animIDReactTrigger = Animator.StringToHash("ReactTrigger");
        animIDDead = Animator.StringToHash("Dead");
        animIDKick = Animator.StringToHash("Kick");
        // The array's order follows AttackType, so an attack type cast to int picks its trigger.
        animIDsAttack = new int[]
        {
            Animator.StringToHash("Attack"),
            Animator.StringToHash("SecondaryAttack")
        };
    }
}
