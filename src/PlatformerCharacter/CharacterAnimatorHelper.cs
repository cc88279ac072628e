/*
 * Hashes animator parameter names into integer ids once in Awake, so that other components such as
 * Character can set animator values by id instead of by string.
 */
using UnityEngine;

namespace PlatformerCharacter
{
    public class CharacterAnimatorHelper : MonoBehaviour
    {
        /// <summary>
        /// Each id stays zero until Awake runs. The hashed names must match the animator's
        /// parameters exactly, or the calls using these ids find no parameter.
        /// </summary>
        public int _animIDSpeed;
        public int _animIDGrounded;
        public int _animIDJump;
        public int _animIDFreeFall;
        public int _animIDAttackSpeed;
        public int _animIDAttack1;
        public int _animIDAttack2;
        public int _animIDExecute;
        public int _animIDRoll;
        public int _animIDClimbing;
        public int _animIDOnLedge;
        public int _animIDCombo;
        public int _animIDReactTrigger;
        public int _animIDReactType;
        public int _animIDDead;
        public int _animIDParachute;

        private void Awake()
        {
            AssignAnimationIDs();
        }

        /// <summary>
        /// Character reads the ReactType, ReactTrigger and Dead ids from here for its hit reaction
        /// and death, so renaming any of these fields breaks those callers.
        /// </summary>
        private void AssignAnimationIDs()
        {
            _animIDSpeed = Animator.StringToHash("Speed");
            _animIDGrounded = Animator.StringToHash("Grounded");
            _animIDJump = Animator.StringToHash("Jump");
            _animIDFreeFall = Animator.StringToHash("FreeFall");
            _animIDAttackSpeed = Animator.StringToHash("AttackSpeed");
            _animIDAttack1 = Animator.StringToHash("Attack1");
            _animIDAttack2 = Animator.StringToHash("Attack2");
            _animIDExecute = Animator.StringToHash("Execute");
            _animIDRoll = Animator.StringToHash("Roll");
            _animIDClimbing = Animator.StringToHash("Climbing");
            _animIDOnLedge = Animator.StringToHash("OnLedge");
            _animIDCombo = Animator.StringToHash("Combo");
            _animIDReactTrigger = Animator.StringToHash("ReactTrigger");
            _animIDReactType = Animator.StringToHash("ReactType");
            _animIDDead = Animator.StringToHash("Dead");
            _animIDParachute = Animator.StringToHash("Parachute");
        }
    }
}
