/*
 * Drives a platform character each frame: a ground check sets the grounded state, then a climbing,
 * ledge or normal branch builds a velocity. Gravity, parachute, roll and push adjust that velocity
 * in that order before the mover is called once. Stick input is made camera-relative on the plane
 * normal to the gravity direction, which becomes the wall normal in climbing gravity mode.
 * Moving-platform carry runs separately in LateUpdate, after the frame's own move. Other
 * components write pushVelocity and launchSpeed, and Loop consumes each one and resets it to zero.
 */
using BehaviorTree;
using UnityEngine;
using DorlaBex.ScivoloCharacterController;
using DorlaBex.ScivoloCharacterControllerDemo;

namespace PlatformerCharacter
{
    /// <summary>
    /// Requires: CharacterMover, GroundDetector, StarterAssetsInputs, Character, CharacterAnimatorHelper, CharacterCombat, CharacterClimber
    /// </summary>
    [RequireComponent(typeof(StarterAssets.StarterAssetsInputs), typeof(Character), typeof(Animator))]
    public class PlatformerCharacterController : MonoBehaviour
    {
        [Header("Movement | Horizontal")]
        public float moveSpeed = 4.0f;
        public float sprintSpeed = 8.0f;
        /// <summary>
        /// Multiplied by deltaTime to give the Lerp factor in Movement; 10 at 60 fps gives about
        /// 0.17, so velocity closes roughly 17% of the gap to the target each frame.
        /// </summary>
        [Range(1f, 100f)]
        public float movementSmoothing = 10f;
        [SerializeField] private float rollSpeed = 2f;
        private bool rolling = false;
        /// <summary>
        /// Forward direction captured when a roll starts; the roll keeps moving along it until
        /// OnRollFinished, whatever the input does.
        /// </summary>
        private Vector3 directionForRoll;

        [Header("Vertical")]
        public float jumpSpeed = 8f;
        /// <summary>
        /// While airborne, the stick adds airControl × 2 of itself to the last grounded input, so
        /// at 0.5 it adds at full weight before the length is clamped to 1.
        /// </summary>
        [Range(0, 0.5f)]
        public float airControl = 0.5f;
        private bool isGrounded;
        /// <summary>
        /// Allows one jump while airborne; it is reset on every grounded frame, and parachuting
        /// sets it so a parachute flight uses up the air jump.
        /// </summary>
        private bool airJumped = false;
        public float rotationSpeed = 720f;
        /// <summary>
        /// Captured in Start so AttackMovement can restore rotationSpeed after an attack slowdown.
        /// </summary>
        private float originalRotationSpeed;
        public float rotationSpeedModifierInAir = 0.75f;
        public float gravity = -25f;
        /// <summary>
        /// Caps falling speed, since verticalSpeed is signed positive along GetGravityDirection.
        /// </summary>
        private const float minVerticalSpeed = -25f;
        /// <summary>
        /// The character counts as grounded while Time.time is below this; -1 forces airborne, and
        /// each floor contact pushes it timeBeforeUngrounded ahead.
        /// </summary>
        private float nextUngroundedTime = -1;
        private const float timeBeforeUngrounded = 0.02f;
        /// <summary>
        /// Carried across frames and integrated by InAir; OnGround zeroes it.
        /// </summary>
        private float verticalSpeed;
        public float launchSpeed = 0f;

        private Transform cameraTransform;

        /// <summary>
        /// World-space input from the last grounded frame, used as momentum for air steering; leaps
        /// and the end of a parachute flight also overwrite it.
        /// </summary>
        public Vector3 lastGroundedMovementInput;

        [SerializeField] private GravityModes gravityMode;

        /// <summary>
        /// Filled by mover.Move, with contactCount valid entries; BounceDownIfTouchedCeiling reads
        /// them on the next frame.
        /// </summary>
        private MoveContact[] moveContacts = CharacterMover.NewMoveContactArray;
        private int contactCount;
        private bool isOnMovingPlatform;
        /// <summary>
        /// Previous smoothed velocity, used as the Lerp origin in Movement and as the basis of
        /// HorizontalSpeed01.
        /// </summary>
        private Vector3 lastMovement;
        public Vector3 pushVelocity;
        /// <summary>
        /// When true, PushVelocity multiplies the push by deltaTime before Loop applies its own
        /// deltaTime scaling.
        /// </summary>
        public bool useDeltaTimeForPush;
        public bool gravityEnabledOnPush = true;

        [Header("References")]
        public CharacterMover mover;
        public GroundDetector groundDetector;
        [HideInInspector]
        public StarterAssets.StarterAssetsInputs input;

        [SerializeField] Parachute parachute;
        private MovingPlatformAnimated movingPlatform;

        private Animator _animator;
        private CharacterAnimatorHelper _animatorHelper;
        private CharacterClimber _climber;
        private Character _character;
        private CharacterCombat _combat;
        private CharacterEffects _effects;
        private Collider _collider;

        private void Start()
        {
            // Camera.main must exist by Start; mover and groundDetector are not fetched here and
            // must be assigned in the inspector.
            cameraTransform = Camera.main.transform;
            mover.canClimbSteepSlope = true;
            input = GetComponent<StarterAssets.StarterAssetsInputs>();
            _animator = GetComponent<Animator>();
            _animatorHelper = GetComponent<CharacterAnimatorHelper>();
            _climber = GetComponent<CharacterClimber>();
            _character = GetComponent<Character>();
            _combat = GetComponent<CharacterCombat>();
            _effects = GetComponent<CharacterEffects>();
            _collider = GetComponent<Collider>();
            originalRotationSpeed = rotationSpeed;
        }

        private void Update()
        {
            // A dead character skips Loop entirely, so it gets no gravity, movement or input
            // handling.
            if (!_character.state.Equals(CharacterState.Dead))
                Loop();
        }

        private void LateUpdate()
        {
            // isOnMovingPlatform is reset at the start of Loop and set only in OnGround, so the
            // carry applies only on frames spent grounded on a platform.
            if (isOnMovingPlatform)
                ApplyPlatformMovement(movingPlatform);
        }

        private void Loop()
        {
            var deltaTime = Time.deltaTime;
            // The out argument is the isGrounded field itself; Jump, Leap and LedgeJump can clear
            // it later in the same frame.
            bool groudDetected = DetectGroundAndCheckIfGrounded(out isGrounded, out var groundInfo);
            isOnMovingPlatform = false;

            // Movement
            var velocity = Vector3.zero;
            // The branches exclude each other; a disabled character outside climbing leaves
            // velocity at zero.
            if (_climber.mode.Equals(CharacterClimber.Mode.Climbing))
            {
                Slipping(out velocity);
                Leap(ref velocity, ref isGrounded);
            }
            else if (_climber.mode.Equals(CharacterClimber.Mode.GrabbingLedge))
            {
                velocity = Vector3.zero;
                LedgeJump(ref velocity, ref isGrounded);
            }
            else if (NotDisabled())
            {
                Movement(out velocity, isGrounded);
                Roll(isGrounded);
                // A roll blocks jumping and attacking until OnRollFinished clears it.
                if (!rolling)
                {
                    Jumping(ref isGrounded);
                    _combat.Attack();
                }
                
                OnLaunchPlatform();
            }

            // Gravity
            float rotationModifier;
            float rotSmoothing = 0;
            // A jump earlier in this frame has already cleared isGrounded, so InAir runs at once
            // and applies the jump speed, less one step of gravity, this same frame.
            if (isGrounded)
            {
                OnGround(groudDetected, groundInfo);
                rotationModifier = 1f;
            }
            else
            {
                InAir(ref velocity);
                rotationModifier = rotationSpeedModifierInAir;
            }

            // Parachute
            if (Parachuting(ref velocity))
            {
                rotationModifier = rotationSpeedModifierInAir * 0.25f;
                rotSmoothing = 5f * Time.deltaTime;
            }

            // Roll
            if (rolling)
            {
                // Rolls start only on the ground, and this replaces the whole velocity, gravity
                // included, with a horizontal one.
                velocity = directionForRoll * rollSpeed;
            }

            // Push
            if (PushVelocity(ref velocity))
            {
                mover.Move(velocity * deltaTime, moveContacts, out contactCount);
                return;
            }
            // Rotation
            Rotation(velocity, rotationModifier, isGrounded, rotSmoothing);

            // Don't move if disabled
            if (_character.state.Equals(CharacterState.DisabledNoGravity))
                return;

            // Movement
            mover.Move(velocity * deltaTime, moveContacts, out contactCount);
        }

        #region Horiontal Movement
        private void Movement(out Vector3 velocity, bool isGrounded)
        {
            GetMovementInput(out var relativeMovementInput);

            // Reduce input if in air
            if (isGrounded || input.jump)
                lastGroundedMovementInput = relativeMovementInput;
            else
            {
                relativeMovementInput = lastGroundedMovementInput + relativeMovementInput * airControl * 2f;
                if (relativeMovementInput.magnitude > 1f)
                    relativeMovementInput = relativeMovementInput.normalized;
            }

            // Sprint blends between the two speeds; with moveSpeed 4, sprintSpeed 8 and sprint
            // 0.5, the target speed is 4 + 4 × 0.5 = 6.
            Vector3 newVelocity = (moveSpeed + (sprintSpeed - moveSpeed) * input.sprint) * relativeMovementInput;
            AttackMovement(ref newVelocity);

            // lastMovement is updated only here, so in climbing or disabled frames it keeps its
            // last normal-movement value.
            velocity = Vector3.Lerp(lastMovement, newVelocity, Time.deltaTime * movementSmoothing);
            _animator.SetFloat(_animatorHelper._animIDSpeed, velocity.magnitude);
            _animator.SetFloat(_animatorHelper._animIDAttackSpeed, relativeMovementInput.magnitude);

            lastMovement = velocity;
        }
        #endregion

        #region Vertical Movement
        private void Rotation(Vector3 velocity, float rotationSpeedModifier, bool isGrounded, float smoothing)
        {
            if (isGrounded)
            {
                RotateTowards(velocity);
            }
            else
            {
                if (_climber.mode.Equals(CharacterClimber.Mode.Climbing) || _climber.mode.Equals(CharacterClimber.Mode.GrabbingLedge))
                {
                    // With normal gravity this direction is parallel to transform.up, so
                    // RotateTowards returns without turning; in climbing gravity mode it turns
                    // toward -wallNormal.
                    var direction = -GetGravityDirection();
                    RotateTowards(direction);
                }
                else
                {
                    // In the air, facing follows the stick rather than the velocity, so falling
                    // and pushes don't turn the character.
                    GetMovementInput(out velocity);
                    RotateTowards(velocity, rotationSpeedModifier, smoothing);
                }
            }
        }

        private void OnGround(bool groundDetected, in GroundInfo groundInfo)
        {
            _animator.SetBool(_animatorHelper._animIDFreeFall, false);
            _animator.SetBool(_animatorHelper._animIDJump, false);
            // Jump presses used this frame have already cleared isGrounded and skipped this
            // method, so this only drops presses that went unused, for example while rolling.
            input.jump = false;
            mover.isInWalkMode = true;
            verticalSpeed = 0;

            if (groundDetected)
            {
                // Check if platform
                isOnMovingPlatform = groundInfo.collider.transform.parent != null && groundInfo.collider.transform.parent.TryGetComponent(out movingPlatform);
            }
        }

        private void InAir(ref Vector3 velocity)
        {
            _animator.SetBool(_animatorHelper._animIDFreeFall, true);
            // The jump flag is cleared on the first airborne frame after a jump, which keeps the
            // jump animator bool for that frame; it is reset on the next airborne frame.
            if (input.jump)
                input.jump = false;
            else
                _animator.SetBool(_animatorHelper._animIDJump, false);
            mover.isInWalkMode = false;

            // If a ceiling is touched while in air we need to bonk down
            BounceDownIfTouchedCeiling();

            // With gravity -25, a jump at 8 peaks after 0.32 s; below -25 the speed is clamped.
            verticalSpeed += gravity * Time.deltaTime;
            if (verticalSpeed < minVerticalSpeed)
                verticalSpeed = minVerticalSpeed;

            velocity += verticalSpeed * GetGravityDirection();
        }

        private void Jumping(ref bool isGrounded)
        {
            // Ground jumps are unlimited, but only one airborne jump is allowed until landing;
            // InAir clears input.jump each airborne frame, so only a fresh press counts.
            if (input.jump && !airJumped)
            {
                if (!isGrounded)
                {
                    airJumped = true;
                }
                Jump(jumpSpeed);
            }
        }

        private void OnLaunchPlatform()
        {
            if (launchSpeed > 0)
            {
                Jump(launchSpeed);
                launchSpeed = 0;
            }
        }

        private void Jump(float speed)
        {
            verticalSpeed = speed;
            // Immediately not attached to the ground
            nextUngroundedTime = -1;
            isGrounded = false;
            _animator.SetBool(_animatorHelper._animIDJump, true);
            _effects.onJump.Invoke();
        }

        private void Roll(bool isGrounded)
        {
            // attackCooldown must be strictly negative; input.roll is cleared on every call, so a
            // press that can't start a roll is dropped rather than buffered.
            if (isGrounded && !rolling && _combat.attackCooldown < 0 && input.roll)
            {
                rolling = true;
                _animator.SetTrigger(_animatorHelper._animIDRoll);
                directionForRoll = transform.forward;
            }
            input.roll = false;
        }

        private void AttackMovement(ref Vector3 velocity)
        {
            // At exactly zero cooldown, neither this slowdown nor a roll applies.
            if (_combat.attackCooldown > 0)
            {
                rotationSpeed = originalRotationSpeed * GlobalCombatManager.Instance.characterAttackAngularSpeedModifier;
                velocity *= GlobalCombatManager.Instance.characterAttackMovementSpeedModifier;
                return;
            }
            rotationSpeed = originalRotationSpeed;
        }

        private bool PushVelocity(ref Vector3 velocity)
        {
            if (pushVelocity != Vector3.zero)
            {
                // A purely horizontal push replaces the horizontal velocity but keeps the vertical
                // part.
                if (pushVelocity.y == 0)
                {
                    velocity = new Vector3(pushVelocity.x, velocity.y, pushVelocity.z);
                }
                else
                {
                    if (gravityEnabledOnPush)
                    {
                        // Adding to verticalSpeed makes the vertical push persist and decay under
                        // gravity on later frames; x and z components under 0.001 leave the
                        // current steering in place.
                        verticalSpeed += pushVelocity.y;
                        if (Mathf.Abs(pushVelocity.x) > 0.001f)
                            velocity.x = pushVelocity.x;
                        if (Mathf.Abs(pushVelocity.z) > 0.001f)
                            velocity.z = pushVelocity.z;
                        velocity = new Vector3(velocity.x, verticalSpeed, velocity.z);
                    }
                    else
                        velocity = new Vector3(pushVelocity.x, pushVelocity.y, pushVelocity.z);
                }
                if (useDeltaTimeForPush)
                    velocity *= Time.deltaTime;

                // Pushes are one-shot and must be written again each frame to last.
                pushVelocity = Vector3.zero;
                return true;
            }
            return false;
        }

        #endregion

        #region Parachuting
        private float parachuteSmoothedVel;
        private Vector3 lastParachutingDirection;

        private bool Parachuting(ref Vector3 velocity)
        {
            float maxParachuteSpeed = 4f;

            if (CanParachute())
            {
                float gravityMod = 0.1f;
                // Falling speed is capped at gravity × 0.1, which is -2.5 with the default
                // gravity, while upward speed is kept.
                verticalSpeed = Mathf.Clamp(velocity.y, (gravity * gravityMod), Mathf.Infinity);
                velocity.y = verticalSpeed;
                // Strips every horizontal component, so only the forward glide added below moves
                // the character sideways.
                velocity = Vector3.Scale(velocity, Vector3.up);

                // The target is the trigger value × clamped stick sqrMagnitude × 4; a full trigger
                // with the stick half tilted gives 1 × 0.25 × 4 = 1, reached with a Lerp factor of
                // 10 × deltaTime.
                parachuteSmoothedVel = Mathf.Lerp(parachuteSmoothedVel, input.parachute * Mathf.Clamp01(input.move.sqrMagnitude) * maxParachuteSpeed, 10 * Time.deltaTime);

                velocity += transform.forward * parachuteSmoothedVel;
                lastParachutingDirection = input.parachute * Mathf.Clamp01(input.move.sqrMagnitude) * transform.forward;
                airJumped = true;

                StartParachuting(parachuteSmoothedVel/maxParachuteSpeed);
                return true;
            }
            else
            {
                if (!isGrounded)
                {
                    StopParachuting(velocity);
                    // Primes the glide speed from the stick alone, so opening the parachute starts
                    // near that speed instead of ramping up from zero.
                    parachuteSmoothedVel = Mathf.Clamp01(input.move.sqrMagnitude) * maxParachuteSpeed;

                    if (parachutingBlocked && !ParachuteTrigger())
                    {
                        parachutingBlocked = false;
                    }
                }
                else
                {
                    StopParachuting(velocity);
                    // A trigger held on the ground blocks parachuting; the block lifts only once
                    // the trigger is released in the air, so holding it through a jump doesn't
                    // open the parachute.
                    if (ParachuteTrigger())
                    {
                        parachutingBlocked = true;
                    }
                }
                return false;
            }
        }

        private bool parachutingBlocked;
        private bool CanParachute()
        {
            // Parachuting needs normal gravity mode, so it can't open while climbing gravity is
            // active.
            return !isGrounded && !parachutingBlocked && ParachuteTrigger() && gravityMode.Equals(GravityModes.Normal);
        }

        private bool ParachuteTrigger(float parachutingThreshold = 0.1f)
        {
            return input.parachute > parachutingThreshold;
        }

        private bool parachuting;
        private void StartParachuting(float normalizedVelocity)
        {
            _animator.SetBool(_animatorHelper._animIDParachute, true);
            parachute.Equip(normalizedVelocity);

            parachuting = true;

            
            mover.canClimbSteepSlope = false;
        }

        private void StopParachuting(Vector3 velocity)
        {
            if (parachuting)
            {
                _animator.SetBool(_animatorHelper._animIDParachute, false);
                parachute.UnEquip();

                mover.canClimbSteepSlope = true;
                // After closing, air steering carries on in the last glide direction.
                lastGroundedMovementInput = lastParachutingDirection;

                parachuting = false;
            }
        }
        
        #endregion

        #region Climbing
        private void Leap(ref Vector3 velocity, ref bool isGrounded)
        {
            if (_climber.IsOnWall())
            {
                if (input.jump)
                {
                    GetMovementInput(out var relativeMovementInput);
                    // A jump with stick y below the threshold drops the climber to Falling; y is
                    // then clamped to at least 0.1, so the leap always rises somewhat.
                    if (relativeMovementInput.y < _climber.leapOffThreshold)
                        _climber.mode = CharacterClimber.Mode.Falling;
                   
                    relativeMovementInput.y = Mathf.Clamp(relativeMovementInput.y, .1f, 1);
                    velocity = relativeMovementInput * _climber.leapSpeed;
                    lastGroundedMovementInput = velocity;
                    verticalSpeed = _climber.jumpSpeed;
                    isGrounded = false;
                    _animator.SetBool(_animatorHelper._animIDJump, true);
                    _effects.onLeap.Invoke();
                }
            }
            else
                velocity = lastGroundedMovementInput;
        }

        private void Slipping(out Vector3 velocity)
        {
            // Speed falls linearly with fallTimer; with amount 1, duration 2 and timer 0.5, the
            // character slips down at 1.5 and reaches zero when the timer equals the duration.
            velocity = _climber.slippingAmount * (_climber.fallTimer * -1 + _climber.fallAfterSlippingDuration) * -transform.up;
            verticalSpeed = Mathf.Clamp(verticalSpeed, -_climber.slippingAmount, float.MaxValue);
        }

        private void LedgeJump(ref Vector3 velocity, ref bool isGrounded)
        {
            if (input.jump)
            {
                GetMovementInput(out var relativeMovementInput);
                if (relativeMovementInput.y < _climber.leapOffThreshold)
                    _climber.mode = CharacterClimber.Mode.Falling;

                // Strong upward input leaps straight up; otherwise the leap follows stick x along
                // world right, not the character's right.
                if (relativeMovementInput.y > 0.5f)
                    velocity = relativeMovementInput.y * _climber.leapSpeed * Vector3.up;
                else
                    velocity = relativeMovementInput.x * _climber.leapSpeed * Vector3.right;

                gravityMode = GravityModes.Normal;
                lastGroundedMovementInput = velocity;
                verticalSpeed = velocity.y;
                _animator.SetBool(_animatorHelper._animIDJump, true);
                nextUngroundedTime = -1;
                isGrounded = false;
                _climber.mode = CharacterClimber.Mode.Falling;
                _effects.onLeap.Invoke();
                // Unity's Invoke looks the method up by name, so renaming StopLedgeJump on the
                // climber breaks this call without a compile error.
                _climber.Invoke("StopLedgeJump", 1f);
            }
        }
        #endregion

        public bool IsGrounded => isGrounded;
        public GravityModes GravityMode
        {
            get { return gravityMode; }
            set { gravityMode = value; }
        }

        public enum GravityModes { Normal, Climbing };

        /// <summary>
        /// rolling stays true until this is called, which blocks jumping and attacking.
        /// </summary>
        public void OnRollFinished()
        {
            rolling = false;
            input.roll = false;
            _animator.ResetTrigger(_animatorHelper._animIDRoll);
        }

        /// <summary>
        /// Drops the world y part and divides by sprintSpeed; walking at 4 with sprintSpeed 8 gives
        /// 0.5.
        /// </summary>
        public float HorizontalSpeed01 => Vector3.Scale(lastMovement, Vector3.right + Vector3.forward).magnitude / sprintSpeed;

        private int stepSoundIndex;
        public void OnStep()
        {
            AudioSourcePool.Instance.PlayRandomSoundAtPos(ref _character.stats.stepSounds, ref stepSoundIndex, transform.position,
                HorizontalSpeed01 * .1f, .2f, 1, _collider);
        }
        
        private bool NotDisabled()
        {
            return (!_character.state.Equals(CharacterState.DisabledNoGravity) &&
                    !_character.state.Equals(CharacterState.DisabledGravity));
        }

        private void GetMovementInput(out Vector3 relativeMovementInput)
        {
            // Normalizing makes any tilt a full-strength input, so analog magnitude is lost; zero
            // input stays zero.
            var planarInput = input.move.normalized;
            relativeMovementInput = new Vector3(planarInput.x, 0, planarInput.y);

            Vector3 forwardOnPlaneNormalToGravity = Vector3.ProjectOnPlane(GetGravityAdjustedCameraForward(), GetGravityDirection()).normalized;
            Vector3 rightOnPlaneNormalToGravity = Vector3.Cross(GetGravityDirection(), forwardOnPlaneNormalToGravity);
            // In climbing mode the camera's up vector stands in for forward, so pushing up on the
            // stick moves up the wall.
            relativeMovementInput = relativeMovementInput.x * rightOnPlaneNormalToGravity + relativeMovementInput.z * forwardOnPlaneNormalToGravity;
        }

        private bool DetectGroundAndCheckIfGrounded(out bool isGrounded, out GroundInfo groundInfo)
        {
            bool groudDetected = groundDetector.DetectGround(out groundInfo);
            if (groudDetected)
            {
                // Simple check if we are moving away from the surface we are walking on
                if (groundInfo.isOnFloor && verticalSpeed < 0.1f)
                {
                    nextUngroundedTime = Time.time + timeBeforeUngrounded;
                }
            }
            else
            {
                // We do not perform the check if no ground is detected.
                // Let's allow physical simulation to move the character in the air.
                nextUngroundedTime = -1f;
            }

            // this.isGrounded still holds last frame's value here, because the out parameter that
            // aliases it is only assigned below, so OnLand fires once on the transition.
            if (!this.isGrounded && Time.time < nextUngroundedTime)
                OnLand();

            isGrounded = Time.time < nextUngroundedTime;

            if (isGrounded)
                airJumped = false;

            _animator.SetBool(_animatorHelper._animIDGrounded, isGrounded);

            return groudDetected;
        }
        private void OnLand()
        {
            float speed = Mathf.Abs(verticalSpeed);

            // Hard landings hurt: an impact at 22.5 deals (22 - 19) × 5 + 1 = 16 damage.
            if (speed > 20)
            {
                _character.OnDamageTaken(((int)speed - 19) * 5 + 1, 1);
                _effects.onLand.Invoke(true);
                return;
            }
            _effects.onLand.Invoke(false);
        }
        /// <summary>
        /// Returns the "up" that verticalSpeed is measured along: transform.up, or the wall normal
        /// while climbing.
        /// </summary>
        private Vector3 GetGravityDirection()
        {
            switch (gravityMode)
            {
                case GravityModes.Normal:
                    return transform.up;
                case GravityModes.Climbing:
                    return _climber.wallNormal;
                default:
                    return transform.up;
            }
        }
        private Vector3 GetGravityAdjustedCameraForward()
        {
            switch (gravityMode)
            {
                case GravityModes.Normal:
                    return cameraTransform.forward;
                case GravityModes.Climbing:
                    return cameraTransform.up;
                default:
                    return cameraTransform.forward;
            }
        }

        /// <param name="direction">Must not be parallel to transform.up</param>
        private void RotateTowards(in Vector3 direction, float rotationSpeedModifier = 1f, float smoothing = 0f)
        {
            // Directions within about 0.001 of parallel to up are ignored so LookRotation never
            // gets a zero vector.
            var forwardOnGravityPlane = Vector3.ProjectOnPlane(direction, transform.up);
            if (forwardOnGravityPlane.sqrMagnitude < 1e-06f)
                return;
            var lookRot = Quaternion.LookRotation(forwardOnGravityPlane, transform.up);
            // Without smoothing, turning is capped at rotationSpeed × modifier degrees per second,
            // for example 720 × 0.75 = 540 in the air; with smoothing, Slerp moves that fraction
            // of the remaining angle.
            if (smoothing == 0)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRot, rotationSpeed * rotationSpeedModifier * Time.deltaTime);
            else
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, smoothing);
        }

        private void ApplyPlatformMovement(MovingPlatformAnimated movingPlatform)
        {
            GetMovementFromMovingPlatform(movingPlatform, out var movement, out var deltaAngleUp);
            transform.Translate(movement, Space.World);
            transform.Rotate(0, deltaAngleUp, 0, Space.Self);
        }

        private void GetMovementFromMovingPlatform(MovingPlatformAnimated movingPlatform, out Vector3 movement, out float deltaAngleUp)
        {
            movingPlatform.GetDeltaPositionAndRotation(out var posDelta, out var platformRotationDelta);

            var translationVector = transform.position - movingPlatform.transform.position;
            // Adds the platform's own translation to the shift caused by rotating the character's
            // offset around the platform's pivot.
            movement = posDelta + platformRotationDelta * translationVector - translationVector;

            platformRotationDelta.ToAngleAxis(out var angle, out var axis);
            float dot = Vector3.Dot(axis, transform.up);
            // Yaw is applied only when the rotation axis has a dot product of at least 0.1 with
            // up; its sign chooses the turn direction.
            if (-0.1f < dot && dot < 0.1f)
            {
                deltaAngleUp = 0;
                return;
            }
            deltaAngleUp = angle * Mathf.Sign(dot);
        }

        private void BounceDownIfTouchedCeiling()
        {
            for (int i = 0; i < contactCount; i++)
            {
                // Detect roof
                if (Vector3.Dot(moveContacts[i].normal, transform.up) < -0.7f)
                {
                    // Reverses and damps upward speed, so 8 becomes -2.
                    verticalSpeed = -0.25f * verticalSpeed;
                    return;
                }
            }
        }
    }
}
