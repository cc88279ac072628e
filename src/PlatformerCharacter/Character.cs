using System;
using System.Collections;
using InteractableItemSystem;
using PlatformerWeaponSystem;
using StarterAssets;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlatformerCharacter
{
    public class Character : DamageableBehaviour
    {
        [Header("Player Stats")]
        public CharacterStats stats;
    
        [HideInInspector] public InteractableItemSlot itemSlot;

        [Header("Testing")]
        [SerializeField] bool invincible;
        [SerializeField] float hitReactionDuration = 1f;

        [Header("Read Only")]
        public CharacterState state;
        public Objective interactableObjective;
    
        [Header("References")]
        [SerializeField] PlayerHealthUI hpSlider;
        private Animator _animator;
        private CharacterAnimatorHelper _animatorHelper;
        private WeaponManager _weapon;
        private StarterAssetsInputs _input;
        private CharacterCombat _combat;

        /// <summary>
        /// The character is initialized from its stats at start.
        /// </summary>
        private void Start()
        {
            health = stats.health;
        
            _animator = GetComponent<Animator>();
            _animatorHelper = GetComponent<CharacterAnimatorHelper>();
            _weapon = GetComponent<WeaponManager>();
            _input = GetComponent<StarterAssetsInputs>();
            _combat = GetComponent<CharacterCombat>();
            itemSlot = GetComponent<InteractableItemSlot>();
            UpdateHealthBar();
        }

        /// <summary>
        /// Each interact press reaches the objective the player stands in once.
        /// </summary>
        private void Update()
        {
            if (!_input.interact)
                return;

            _input.interact = false;
            if (interactableObjective)
                interactableObjective.Interact(this);
        }

        /// <summary>
        /// The character reacts to larger hits. The animator should always perform the reaction.
        /// </summary>
        private void React(float effectModifier)
        {
            _animator.SetFloat(_animatorHelper._animIDReactType, 1);
            _animator.SetTrigger(_animatorHelper._animIDReactTrigger);
            // Disable stops every coroutine, including any rumble already running.
            Disable(CharacterState.DisabledGravity, null, null, hitReactionDuration);
        }

        private void OnDeath()
        {
            state = CharacterState.Dead;
            _animator.SetBool(_animatorHelper._animIDDead, true);
            GetComponent<CapsuleCollider>().enabled = false;
        
            // Cancel any existing disables, AOE effects, etc
            StopAllCoroutines();
        
            StartCoroutine(DeathRoutine());
        }

        private IEnumerator DeathRoutine(float duration = 5f)
        {
            yield return new WaitForSeconds(duration);
        
            // Paused here because a rumble stopped by StopAllCoroutines never pauses itself.
            if (Gamepad.current != null)
                Gamepad.current.PauseHaptics();
            GameManager.Instance.ReloadScene();
        }
    
        public override void OnDamageTaken(int damage, float effectModifier)
        {
            if (invincible)
                return;
            health -= damage;
            // Health can drop below zero. In testing mode it is refilled instead of the character
            // dying.
            if (health <= 0)
            {
                if (!GlobalCombatManager.Instance.testing)
                    OnDeath();
                else
                {
                    health = stats.health;
                    UpdateHealthBar();
                }
            }
            else if (effectModifier > GlobalCombatManager.Instance.characterReactThreshold)
            {
                // React must come before the rumble starts: its Disable stops all coroutines and
                // pauses the motors, which would cut the rumble off.
                React(effectModifier);
                itemSlot.BreakItemInSlot();
                if (Gamepad.current != null)
                    StartCoroutine(HapticsRoutine(effectModifier * 0.25f, 0, effectModifier));
            }
            else
            {
                if (Gamepad.current != null)
                    StartCoroutine(HapticsRoutine(effectModifier * 0.25f, 0, effectModifier * 0.5f));
            }

            UpdateHealthBar();
        }

        private void UpdateHealthBar()
        {
            hpSlider.Value = (float)health / stats.health;
        }
        
        /// <summary>
        /// Disables the character from walking, attacking and being damaged. 
        /// </summary>
        /// <param name="stateDuringDisable">Set the current state to prevent overlapping states</param>
        /// <param name="onEnable">Any action to happen once the character is allowed to gain control</param>
        /// <param name="duringDisable">Any action to happen during the disable, eg, moving the player forward on an explosion</param>
        /// <param name="duration">The duration in seconds</param> 
        public void Disable(CharacterState stateDuringDisable, Action onEnable = null, Action<float> duringDisable = null, float duration = 1.5f)
        {
            // A later call replaces an earlier one: the old routine is stopped and its onEnable
            // never runs.
            state = stateDuringDisable;
            _weapon.StopDealingDamage();
        
            // Cancel any existing disables or AOE effects, etc
            StopAllCoroutines();
            // A rumble stopped here never pauses itself.
            if (Gamepad.current != null)
                Gamepad.current.PauseHaptics();
            StartCoroutine(DisableRoutine(onEnable, duringDisable, duration));
        }
        
        /// <summary>
        /// This routine allows a disable function to actually work without mixing Invoke() calls into
        /// an otherwise "locked" timeline. 
        /// </summary>
        /// <param name="onEnable">Any action to happen once the character is allowed to gain control</param>
        /// <param name="duringDisable">Any action to happen during the disable, eg, moving the player forward on an explosion</param>
        /// <param name="duration">The duration in seconds</param> 
        /// <returns>IEnumerator</returns>
        private IEnumerator DisableRoutine(Action onEnable, Action<float> duringDisable, float duration)
        {
            float t = 0;
            // duringDisable receives progress from 0 up to, but never reaching, 1. With a duration
            // of 0 or less the loop is skipped, and onEnable runs inside the Disable call itself.
            while (t < duration)
            {
                duringDisable?.Invoke(t / duration); // to allow for smooth experiences during a disable State
                t += Time.deltaTime;
                yield return null;
            }
        
            onEnable?.Invoke();
            // Clearing the cooldown lets the character attack and roll as soon as control returns.
            _combat.attackCooldown = float.MinValue;
            state = CharacterState.Alive;
        }
        
        private IEnumerator HapticsRoutine(float duration, float lowFreqMotorSpeed, float hiFreqMotorSpeed)
        {
            Gamepad.current.SetMotorSpeeds(lowFreqMotorSpeed, hiFreqMotorSpeed);
            Gamepad.current.ResumeHaptics();
            yield return new WaitForSeconds(duration);
            Gamepad.current.PauseHaptics();
        }
    }
}
