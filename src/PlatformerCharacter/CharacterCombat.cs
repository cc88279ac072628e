/*
 * Turns attack input into animator triggers with cooldowns, combos and finishing strikes. Attack
 * applies the cooldown and combo rules, fires the Attack1 or Attack2 trigger and clears input
 * flags it does not act on. An attack started off the floor sets airAttacking, which zeroes
 * parachute input every frame. Update checks the ground each frame and, on landing, tells the
 * weapon manager to stop dealing damage and ends the air attack.
 */
using PlatformerWeaponSystem;
using StarterAssets;
using UnityEngine;

namespace PlatformerCharacter
{
    /// <summary>
    /// Handles player damage and combat
    /// </summary>
    public class CharacterCombat : MonoBehaviour
    {
        [Header("Combat")]
        public float attackCooldown = float.MinValue;
        [SerializeField] float attack1CooldownDuration;
        [SerializeField] float attack2CooldownDuration;
        /// <summary>
        /// When set, the next attack1 gets half the normal cooldown.
        /// </summary>
        bool combo;
        float attackSpeed;

        [Header("Execution")]
        public CriticalStrikeMarker critStrikeTarget;
        private bool airAttacking;

        //CachedComponents
        StarterAssetsInputs input;
        Animator animator;
        CharacterAnimatorHelper animatorHelper;
        Character character;
        PlatformerWeaponSystem.WeaponManager weaponManager;
        DorlaBex.ScivoloCharacterController.GroundDetector groundDetector;

        // Start is called before the first frame update
        void Start()
        {
            input = GetComponent<StarterAssetsInputs>();
            animator = GetComponent<Animator>();
            animatorHelper = GetComponent<CharacterAnimatorHelper>();
            character = GetComponent<Character>();

            weaponManager = GetComponent<WeaponManager>();
            groundDetector = GetComponent<DorlaBex.ScivoloCharacterController.GroundDetector>();

            // Read from the stats asset once at start and passed to the animator as a float.
            attackSpeed = character.stats.attackSpeed;
            animator.SetFloat(animatorHelper._animIDAttackSpeed, attackSpeed);
        }

        private void Update() {
            groundDetector.DetectGround(out DorlaBex.ScivoloCharacterController.GroundInfo groundInfo);
            //Call attack func here since its generally used in normal updates
            StopAirAttack(groundInfo.isOnFloor);

            if (airAttacking)
                input.parachute = 0;
        }

        /// <summary>
        /// A finishing strike takes priority and skips everything else, including the cooldown
        /// countdown. While cooling down with attack1CooldownDuration 1: a press with more than 0.5
        /// left is consumed, and sets combo if less than 0.9 remains. A press at 0.5 or less starts
        /// a combo and goes through, unless combo is already set, in which case it is dropped.
        /// Attack2 is always dropped during cooldown.
        /// </summary>
        public void Attack() {
            groundDetector.DetectGround(out DorlaBex.ScivoloCharacterController.GroundInfo groundInfo);

            if (CriticallyStrike()) return;

            if (attackCooldown > 0)
            {
                if(attackCooldown > attack1CooldownDuration - (attack1CooldownDuration * 0.5f))
                {
                    if (input.attack1)
                    {
                        input.attack1 = false;

                        if (attackCooldown < attack1CooldownDuration - (attack1CooldownDuration * 0.1f))
                            combo = true;
                    }
                }
                else if (!combo && input.attack1)
                    SetComboState(true);
                else
                    input.attack1 = false;

                input.attack2 = false;

                attackCooldown -= Time.deltaTime;
            }
            else //READY FOR ATTACK WITH RESET COMBO
                SetComboState(false);

            if (input.attack1) {
                animator.SetTrigger(animatorHelper._animIDAttack1);
                // A combo attack cools down for half the time: 0.5 instead of 1 for a duration of
                // 1.
                attackCooldown = combo ? attack1CooldownDuration * 0.5f : attack1CooldownDuration;

                if (!groundInfo.isOnFloor) OnAirAttackTriggered();
            }
            else
                animator.ResetTrigger(animatorHelper._animIDAttack1);

            if (input.attack2)
            {
                animator.SetTrigger(animatorHelper._animIDAttack2);
                // If both attacks fire in the same frame, attack2's cooldown replaces attack1's.
                attackCooldown = attack2CooldownDuration;

                if (!groundInfo.isOnFloor) OnAirAttackTriggered();
            }
            else
                animator.ResetTrigger(animatorHelper._animIDAttack2);
        }

        private void OnAirAttackTriggered()
        {
            airAttacking = true;
        }

        private void StopAirAttack(bool isGrounded)
        {
            // Ends the air attack once the player is on the floor, stopping any damage still dealt.
            if(airAttacking && isGrounded)
            {
                weaponManager.StopDealingDamage();
                airAttacking = false;
            }
        }

        /// <summary>
        /// Needs a target that is set, active, able to be struck, and attack2 pressed. The target
        /// is brought to the player's height so the turn is yaw only. The callback given to
        /// Character.Disable keeps aiming on the XZ plane, because scaling by (1, 0, 1) zeroes both
        /// Y components.
        /// </summary>
        private bool CriticallyStrike()
        {
            if (critStrikeTarget != null && critStrikeTarget.isActiveAndEnabled && critStrikeTarget.CanStrike && input.attack2)
            {
                //Rotate to target
                Vector3 targetPosition = new Vector3(critStrikeTarget.TargetTransform.position.x, transform.position.y, critStrikeTarget.TargetTransform.position.z);
                transform.rotation = Quaternion.LookRotation(targetPosition - transform.position);

                //Make rotate look towards target
                character.Disable(CharacterState.DisabledNoGravity, duringDisable: (value) =>
                        transform.rotation = Quaternion.LookRotation(Vector3.Scale(targetPosition, (Vector3.right + Vector3.forward)) - Vector3.Scale(transform.position, (Vector3.right + Vector3.forward))), duration: 2);

                //Trigger animations
                animator.SetTrigger(animatorHelper._animIDExecute);
                input.attack2 = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// To enter combo state set combo enter state, to exit combo state set it to false
        /// </summary>
        /// <param name="state"></param>
        private void SetComboState(bool state) {
            combo = state;
            animator.SetBool(animatorHelper._animIDCombo, state);
        }
    }
}
