/*
 * Base class for NavMesh enemies that can be damaged. It takes its tuning from an EnemyStats
 * asset, caches its components in Awake, applies the stats in Start, and feeds the agent's speed
 * to the animator every frame. Subclasses drive the state using the checks here: facing, range,
 * cooldown, and sight through PlayerDetection. A hit lowers health and then either kills the enemy
 * or makes it react. Reacting disables the enemy briefly and later restores its last active state.
 * A hit also points detection at the Player-tagged object. Animation events play step sounds and
 * push the player during a kick.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using PlatformerCharacter;
using PlatformerWeaponSystem;
using PlatformerSaveSystem;

namespace PlatformerEnemySystem
{
    /// <summary>
    /// These attributes guarantee the components that Awake fetches. EnemyAnimatorHelper is not
    /// listed here, yet Start and Update read its IDs, so it must also be on this object.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent), typeof(WeaponManager), typeof(Animator))]
    public abstract class EnemyBehaviour : DamageableBehaviour
    {
        [Header("Enemy")]
        public EnemyStats stats;
        [HideInInspector] public NavMeshAgent agent;

        [Header("References")]
        public PlayerDetection playerDetection;
        [HideInInspector] public EnemyAnimatorHelper animatorHelper;
        [HideInInspector] public Animator animator;
        private WeaponManager _weapon;
        [SerializeField] private Collider _collider;
        [SerializeField] private HealthBar healthBar;

        [Header("Toggle Debug")]
        public bool debug;

        [Header("Debug")]
        public EnemyState state;
        public bool targetReached = false;
        /// <summary>
        /// Starting at float.MinValue makes IsAttacking false and AttackIsOffCooldown true until
        /// something sets a cooldown.
        /// </summary>
        [HideInInspector] public float attackCooldown = float.MinValue;
        [HideInInspector] public float inspectTimer;

        private float prevVelocity;
        /// <summary>
        /// The state to return to after Disable. SaveEnabledState never overwrites it with
        /// Disabled, so overlapping disables still return to a real state.
        /// </summary>
        EnemyState lastEnabledState;
        /// <summary>
        /// Passed by reference on every step, so its value persists between calls to the sound
        /// pool.
        /// </summary>
        int stepSoundIndex;

        public abstract Vector3 InitialPlacement { set; }

        /// <summary>this vector is for making 3D into 2D</summary>
        public Vector3 MultiplierToMake2D => Vector3.right + Vector3.forward;
        public float CorrectAttackDistance => GlobalCombatManager.Instance.EnemyCorrectAttackDistance;
        /// <summary>
        /// Divides by twice movementSpeed. With movementSpeed 2 and the agent moving at 2, this
        /// gives 0.5; it reaches 1 only at double speed.
        /// </summary>
        public float Speed01 => agent.velocity.magnitude / (stats.movementSpeed * 2);

        private void Awake()
        {
            agent = GetComponent<NavMeshAgent>();
            _weapon = GetComponent<WeaponManager>();
            animator = GetComponent<Animator>();
            animatorHelper = GetComponent<EnemyAnimatorHelper>();
        }
        private void Start()
        {
            // The health bar is initialized with the maximum before UpdateHealth pushes the first
            // value to it.
            health = stats.maxHealth;
            healthBar.InitializeHealthBar(stats.maxHealth);
            UpdateHealth(stats.maxHealth);

            // The detection object gets a kinematic Rigidbody without gravity. Unity only raises
            // trigger callbacks such as PlayerDetection.OnTriggerStay when one side of the contact
            // has a Rigidbody.
            playerDetection.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            playerDetection.GetComponent<Rigidbody>().useGravity = false;

            agent.speed = stats.movementSpeed;
            agent.angularSpeed = stats.angularSpeed;
            // Attack animation speed comes from the stats.
            animator.SetFloat(animatorHelper.animIDAttackSpeed, stats.attackSpeed);
        }
        protected virtual void Update()
        {
            MovementAnimation();
        }
        void MovementAnimation()
        {
            // Unlike Speed01, this ratio reaches 1 when the agent moves at its configured speed.
            animator.SetFloat(animatorHelper.animIDSpeed, agent.velocity.magnitude / stats.movementSpeed);
        }

        #region OnEvent
        /// <summary> called by the running animation of the saddybear character. </summary>
        public void OnStep()
        {
            // Step volume grows with Speed01 (at most 0.1 at double speed). Pitch is randomized
            // between 0.9 and 1.1.
            AudioSourcePool.Instance.PlayRandomSoundAtPos(ref stats.stepSounds, ref stepSoundIndex, transform.position, Speed01 * 0.1f, Random.Range(0.9f, 1.1f), 0.75f);
        }
        /// <summary> called by the kick animation of the saddybear character. </summary>
        public void OnKick()
        {
            StartCoroutine(KickRoutine(playerDetection.Target.GetComponent<PlatformerCharacterController>()));
        }
        IEnumerator KickRoutine(PlatformerCharacterController player)
        {
            // The agent holds still while the kick pushes the player. If Disable interrupts this
            // routine, DisableRoutine is what resumes the agent.
            agent.isStopped = true;

            var duration = GlobalCombatManager.Instance.kickDuration;
            var t = duration;
            while (t > 0)
            {
                // Pushes the player along the horizontal direction from the enemy to the player.
                // The push is shaped by the kick curve at progress |t/duration − 1|, which rises
                // from 0 to 1 as t counts down. For example, duration 0.5 and t 0.25 evaluate the
                // curve at 0.5.
                player.pushVelocity = Vector3.Scale((playerDetection.Target.position - transform.position).normalized, MultiplierToMake2D)
                    * GlobalCombatManager.Instance.kickVelocityOverTime.Evaluate(Mathf.Abs(t / duration - 1))
                    * GlobalCombatManager.Instance.kickStrength;
                t -= Time.deltaTime;
                yield return null;
            }

            agent.isStopped = false;
        }

        void React(ReactType reactType)
        {
            // The react type goes to the animator as a float, along with a trigger flag. The enemy
            // is then disabled for 0.75 seconds instead of the default 1.5.
            animator.SetFloat(animatorHelper.animIDReaction, (int)reactType);
            animator.SetBool(animatorHelper.animIDReactTrigger, true);
            Disable(null, 0.75f);
        }
        #endregion
        #region validation function
        /// <summary>Check weather the player is in front of the enemy</summary>
        public bool CanAttack(Vector3 target)
        {
            // Passes onlyCheckBelowRange so that a player closer than the ideal band still counts
            // as in range.
            return IsFacingTarget(target) && TargetInRange(target, true) && playerDetection.CanSeePlayer;
        }
        /// <summary>Check if attack is on cooldown</summary>
        public bool IsAttacking()
        {
            return attackCooldown > 0;
        }
        /// <summary>Check weather the player is in front of the enemy</summary>
        public bool IsFacingTarget(Vector3 target)
        {
            // The angle between forward and the flattened direction to the target, from 0 to 180°.
            // With a threshold of 30, targets within 30° on either side count as in front.
            if (Vector3.Angle(transform.forward, Vector3.Scale(target - transform.position, MultiplierToMake2D).normalized) < GlobalCombatManager.Instance.enemyAttackAngleThreshold)
            {
                if (GameManager.Instance.Debug && debug) Debug.Log("IsFacingPlayer: true");
                return true;
            }
            else
            {
                if (GameManager.Instance.Debug && debug) Debug.Log("IsFacingPlayer: false");
                return false;
            }
        }
        /// <summary>Check weather the player is in range of attack</summary>
        public bool TargetInRange(Vector3 target, bool onlyCheckBelowRange = false)
        {
            var enemyAttackRangeThreshold = GlobalCombatManager.Instance.enemyAttackRangeThreshold;
            // Distance on the horizontal plane only; the height difference is dropped.
            var magnitude = Vector3.Scale(transform.position - target, MultiplierToMake2D).magnitude;
            if (GameManager.Instance.Debug && debug) Debug.Log("TargetInRange: " + ((magnitude < CorrectAttackDistance + enemyAttackRangeThreshold &&
                                                                                       magnitude > CorrectAttackDistance - enemyAttackRangeThreshold)
                || (onlyCheckBelowRange && magnitude < CorrectAttackDistance + enemyAttackRangeThreshold)));

            // Accepts the open band around the ideal distance. With ideal 2 and threshold 0.5,
            // that is (1.5, 2.5). With onlyCheckBelowRange, anything under 2.5, including 0,
            // passes.
            return (magnitude < CorrectAttackDistance + enemyAttackRangeThreshold && magnitude > CorrectAttackDistance - enemyAttackRangeThreshold)
                || (onlyCheckBelowRange && magnitude < CorrectAttackDistance + enemyAttackRangeThreshold);
        }
        /// <summary>Check if the attack is off cooldown</summary>
        public bool AttackIsOffCooldown()
        {
            if (GameManager.Instance.Debug && debug) Debug.Log("AttackCooldown: " + attackCooldown + ", IsOffCooldown: " + (attackCooldown <= 0));
            // This is the exact complement of IsAttacking.
            return attackCooldown <= 0;
        }
        /// <summary>Check weather the player is too close</summary>
        public bool PlayerTooClose()
        {
            // Uses full 3D distance, unlike TargetInRange, which ignores height.
            return Vector3.Distance(playerDetection.Target.position, transform.position) < GlobalCombatManager.Instance.EnemyCorrectAttackDistance -
                GlobalCombatManager.Instance.enemyAttackRangeThreshold;
        }
        #endregion

        /// <summary>Rotates the enemy towards the forwardDirection</summary>
        public void RotateTowardsDirection(Vector3 direction, float speedMultiplier)
        {
            // Turns at most angularSpeed × deltaTime × speedMultiplier degrees per call. With 800,
            // a 0.016 s frame and a multiplier of 0.25, that is about 3.2°.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction.normalized),
                stats.angularSpeed * Time.deltaTime * speedMultiplier);
        }
        /// <summary>returns bool weather the player is dead or not</summary>
        public bool PlayerIsDead()
        {
            // Looks up the Player-tagged object on every call.
            return GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().state.Equals(CharacterState.Dead);
        }

        /// <summary>called when enemy is hit, it updates it's health and if the health value is 0 or less it'll call the OnDeath() function</summary>
        /// <param name="damage">the amount of damage to remove</param>
        public override void OnDamageTaken(int damage, float effectModifier)
        {
            health -= damage;
            if (health <= 0)
            {
                if (!GlobalCombatManager.Instance.testing) OnDeath(); else UpdateHealth(stats.maxHealth);
            }
            else
            {
                // Only hits whose effectModifier exceeds the threshold trigger a reaction; weaker
                // hits just lower health.
                if (effectModifier > GlobalCombatManager.Instance.enemyReactThreshold) React(ReactType.Gut);

                // Taking damage gives the enemy the player as its target even if it never saw
                // them.
                if (playerDetection.Target == null)
                {
                    playerDetection.Target = GameObject.FindGameObjectWithTag("Player").transform;
                }
            }
            // On death, the bar shows the remaining health, which may be zero or negative.
            UpdateHealth(health);
        }
        /// <summary>this function is called when the enemy dies. It calls the logic involved when an enemy dies.</summary>
        public virtual void OnDeath()
        {
            // Disabling the agent and the capsule collider stops movement and further contacts.
            // StopAllCoroutines ends any kick or reaction routine, so their resume steps never
            // run.
            state = EnemyState.Dead;
            agent.enabled = false;

            // enemy death animation
            animator.SetBool(animatorHelper.animIDDead, true);
            GetComponent<CapsuleCollider>().enabled = false;
            // Lets a PersistentObject on this enemy record that it was destroyed.
            if (TryGetComponent(out PersistentObject persistentObject)) persistentObject.OnDestroyed();
            StopAllCoroutines();
            _weapon.StopDealingDamage();
        }
        /// <summary>this function updates the visual for the health of the enemy</summary>
        /// <param name="newValue">the value which the healthBar should display</param>
        public void UpdateHealth(int newValue)
        {
            health = newValue;
            healthBar.OnHealthChanged(newValue);
        }
        #region disable behaviour 

        /// <summary>
        /// The current state must be saved before it is overwritten with Disabled. Otherwise
        /// DisableRoutine would restore Disabled.
        /// </summary>
        void Disable(System.Action onEnable = null, float duration = 1.5f)
        {
            SaveEnabledState();
            state = EnemyState.Disabled;
            agent.isStopped = true;
            _weapon.StopDealingDamage();
            // Stopping all coroutines first cancels any earlier DisableRoutine and KickRoutine. A
            // new hit therefore restarts the full disable timer instead of stacking timers.
            StopAllCoroutines();
            StartCoroutine(DisableRoutine(onEnable, duration));
        }
        /// <summary>Routine for reaction of enemy before making it active again</summary>
        IEnumerator DisableRoutine(System.Action onEnable, float duration)
        {
            float t = 0;
            while (t < duration)
            {
                // Damage is stopped again every frame, so nothing re-enables it mid-reaction.
                _weapon.StopDealingDamage();
                t += Time.deltaTime;
                yield return null;
            }
            // The optional callback runs before the agent resumes and the state is restored.
            if (onEnable != null) { onEnable(); }
            agent.isStopped = false;
            SetStateToLastEnabled();
        }
        void SaveEnabledState()
        {
            if (state != EnemyState.Disabled)
            {
                lastEnabledState = state;
            }
        }
        void SetStateToLastEnabled()
        {
            state = lastEnabledState;
        }
        #endregion
    }
}
