/*
 * Runs a per-frame state machine on top of PlatformerCharacterController that lets the character
 * climb walls and hang from ledges. Update first sends the character back to wall detection
 * whenever the controller is grounded, then runs the handler for the current mode. Forward
 * raycasts find a climbable wall, and casts downward and upward measure the room to climb. A fan
 * of rays over the top of the capsule looks for an upward-facing surface to grab. Climbing and
 * ledge grabbing switch the controller to its Climbing gravity mode, and ledge grabbing pulls the
 * transform toward a grab point taken from the hit mesh triangle.
 */
using StarterAssets;
using UnityEngine;

namespace PlatformerCharacter
{
    /// <summary>
    /// Higher level class that handles wall climbing and constrains PlatformerCharacterController to handle low-level character movement
    /// </summary>
    [RequireComponent(typeof(PlatformerCharacterController))]
    public class CharacterClimber : MonoBehaviour
    {
        /// <summary>
        /// Falling holds itself: its handler writes Falling again, so only the grounded reset in
        /// Update returns to DetectingWall. GrabbingLedge also has no exit of its own here besides
        /// grounding or an outside call to StopClimbing.
        /// </summary>
        public enum Mode
        {
            DetectingWall,
            Climbing,
            DetectingLedge,
            GrabbingLedge,
            Falling
        }

        /// <summary>
        /// Reach of the first forward ray that finds a wall; the checks made while already on the
        /// wall use wallStayDistance instead.
        /// </summary>
        [Header("Climbing")]
        public float wallDetectDistance = 0.5f;
        /// <summary>
        /// Length of every WallCheck ray, at pivot height and at ledgeCheckTransform's height.
        /// </summary>
        public float wallStayDistance = 1f;
        /// <summary>
        /// Minimum gap below the character, as measured by DistanceToDirection; at or under it the
        /// character can neither start nor keep climbing.
        /// </summary>
        public float wallGrabMinHeight = 0.5f;

        [Header("Wall Movement")]
        public float jumpSpeed = 4f;
        public float leapSpeed = 6f;
        [Tooltip("Below this amount of Y input player leaps off the wall")]
        public float leapOffThreshold = -0.75f;
        public float slippingAmount = 20f; //the amount of negative velocity while input is being applied, 0 means stopped, negative means falling
        /// <summary>
        /// Also the starting and refill value of fallTimer, which IsOnWall counts down.
        /// </summary>
        public float fallAfterSlippingDuration = 2f; //seconds before the player falls when not applying any input on the wall
        /// <summary>
        /// Length of each ray in the ledge fan.
        /// </summary>
        public float ledgeDetectDistance = 0.25f;
        public int rayAmount = 6; //how many rays to cast to detect the ledge
        /// <summary>
        /// With the defaults, 80 / (6 - 1) gives 16 degrees between rays, so the rays leave at 0,
        /// 16, 32, 48, 64 and 80 degrees from forward.
        /// </summary>
        public float totalAngleChange = 80; //the angle that is the sum of angle changes for all the raycasts

        /// <summary>
        /// Used by the wall raycasts and the IsOnWall sphere; distanceRaycastMask is used only by
        /// DistanceToDirection, and the ledge rays use no mask at all.
        /// </summary>
        public LayerMask climbableLayers;
        public LayerMask distanceRaycastMask;

        [Header("Is On Wall Check")]
        public float checkSphereRadius = 0.1f;

        [Header("Ledge Detection")]
        public Transform ledgeCheckTransform;
        /// <summary>
        /// Centre of the IsOnWall overlap sphere, pushed forward by the capsule radius.
        /// </summary>
        public Transform wallCheckTransform;
        [SerializeField] DorlaBex.ScivoloCharacterController.CharacterCapsule characterCapsule;

        //DEBUG TOOLS
        [Header("Debug")]
        public Mode mode;
        public Vector3 wallNormal;

        private Vector3 grabPointDebug = Vector3.zero;
        /// <summary>
        /// Filled by the grab-point utility; the gizmos read x and y as X extents and z and w as Z
        /// extents.
        /// </summary>
        private Vector4 triangleBoundariesDebug = Vector4.zero;

        //RUNTIME STATE
        PlatformerCharacterController _characterController;
        CharacterAnimatorHelper _animatorHelper;
        Vector3 grabPoint;
        /// <summary>
        /// Counts down only while IsOnWall finds contact and is refilled when contact is lost.
        /// </summary>
        public float fallTimer;
        /// <summary>
        /// Shared by every check in this class, so each method sets the ray before casting and the
        /// debug draws show whichever ray was set last.
        /// </summary>
        private Ray ray;
        private RaycastHit hit;
        Animator _animator;
        /// <summary>
        /// SmoothDamp velocity carried from frame to frame by SnapPlayerToLedge.
        /// </summary>
        Vector3 vel;

        /// <summary>
        /// Animator and CharacterAnimatorHelper are fetched without a RequireComponent, so they
        /// must already be on this GameObject.
        /// </summary>
        void Start()
        {
            _characterController = GetComponent<PlatformerCharacterController>();
            _animator = GetComponent<Animator>();
            _animatorHelper = GetComponent<CharacterAnimatorHelper>();

            fallTimer = fallAfterSlippingDuration;
            mode = Mode.DetectingWall;
        }

        // Update is called once per frame
        public void Update()
        {
            // Landing cancels any climb or ledge hang before the switch runs, so this frame's
            // handler is DetectWall.
            if (_characterController.IsGrounded)
            {
                mode = Mode.DetectingWall;
                _characterController.GravityMode = PlatformerCharacterController.GravityModes.Normal;
            }

            switch (mode)
            {
                case Mode.DetectingWall:
                    DetectWall();
                    break;

                case Mode.Climbing:
                    Climb();
                    break;

                case Mode.DetectingLedge:
                    DetectLedge();
                    break;

                case Mode.GrabbingLedge:
                    GrabbingLedge();
                    break;

                case Mode.Falling:
                    Falling();
                    break;
            }
        }

        /// <summary>
        /// Needs a climbable wall within wallDetectDistance straight ahead and more than
        /// wallGrabMinHeight of room below. If the wall also reaches ledgeCheckTransform's height
        /// the character climbs; otherwise the wall ends below that height, so the ledge search
        /// runs in this same frame. With no wall ahead, the mode stays DetectingWall and the check
        /// repeats next frame.
        /// </summary>
        private void DetectWall()
        {
            _animator.SetBool(_animatorHelper._animIDClimbing, false);

            if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, wallDetectDistance, climbableLayers))
            {
                //Check grab height
                if (DistanceToDirection(-transform.up) > wallGrabMinHeight)
                {
                    //If wall on center, start climbing, otherwise detect the ledge
                    if (WallCheck(ledgeCheckTransform.position - transform.position))
                    {
                        StartClimbing();
                        wallNormal = hit.normal;
                    }
                    else
                    {
                        DetectLedge();
                        wallNormal = hit.normal;
                    }
                }
                else
                    mode = Mode.Falling;
            }
        }

        /// <summary>
        /// Each frame needs room below above wallGrabMinHeight, more than 0.1 units overhead and
        /// both wall rays hitting. If only the upper ray misses while the room below holds, the top
        /// of the wall has been reached and ledge detection takes over. Any other failure (too near
        /// the ground, a ceiling, or a lost wall) drops the character to Falling.
        /// </summary>
        private void Climb()
        {
            //Keep climbing while the ground and sky are far and the wall is still there
            if (DistanceToDirection(-transform.up) > wallGrabMinHeight && DistanceToDirection(transform.up) > 0.1f && IsOnClimbableSurface())
                return;

            if (DistanceToDirection(-transform.up) > wallGrabMinHeight)
                if (WallCheck() && !WallCheck(ledgeCheckTransform.position - transform.position))
                {
                    mode = Mode.DetectingLedge;
                    return;
                }

            StopClimbing();
        }

        /// <summary>
        /// Runs every frame while Falling; StopClimbing writes Falling back, so the mode holds
        /// until the character is grounded.
        /// </summary>
        private void Falling()
        {
            _characterController.GravityMode = PlatformerCharacterController.GravityModes.Normal;
            StopClimbing();
        }

        /// <summary>
        /// The debug ray drawn here is whatever the shared ray field last held, usually the most
        /// recent WallCheck.
        /// </summary>
        private void StartClimbing()
        {
            _characterController.GravityMode = PlatformerCharacterController.GravityModes.Climbing;
            mode = Mode.Climbing;
            SetClimbingAnimationState();

            if(GameManager.Instance.Debug)
                Debug.DrawRay(ray.origin, ray.direction * wallDetectDistance, Color.green);
        }

        private void SetClimbingAnimationState()
        {
            _animator.SetBool(_animatorHelper._animIDJump, false);
            _animator.SetBool(_animatorHelper._animIDClimbing, true);
        }

        /// <summary>
        /// Public so other components can drop the character off a wall or ledge. The ledge
        /// animation flag is cleared here only when grounded; otherwise it stays set until
        /// StopLedgeJump runs.
        /// </summary>
        public void StopClimbing()
        {
            mode = Mode.Falling;
            _animator.SetBool(_animatorHelper._animIDClimbing, false);

            if (_characterController.IsGrounded)
                _animator.SetBool(_animatorHelper._animIDOnLedge, false);

            if (GameManager.Instance.Debug)
                Debug.DrawRay(ray.origin, ray.direction * wallDetectDistance, Color.red);
        }

        public void StopLedgeJump()
        {
            _animator.SetBool(_animatorHelper._animIDOnLedge, false);
        }

        /// <summary>
        /// Casts up to 10 units from half a capsule height above the pivot and subtracts that half
        /// height. Casting down, the result is the gap below transform.position; casting up, it is
        /// the gap above pivot plus Height. Example: with Height 2 the origin is 1 up, so ground
        /// hit at 1.6 returns 0.6, which passes a wallGrabMinHeight of 0.5. With no hit it returns
        /// float.MaxValue, so open space always counts as enough room.
        /// </summary>
        private float DistanceToDirection(Vector3 direction)
        {
            ray.direction = direction;
            ray.origin = transform.position + (characterCapsule.Height * 0.5f * transform.up);

            if (Physics.Raycast(ray, out hit, 10f, distanceRaycastMask))
            {
                if (GameManager.Instance.Debug)
                {
                    Debug.DrawLine(ray.origin, hit.point, Color.green, 5f);
                    Debug.Log("Distance: " + (hit.distance - characterCapsule.Height * 0.5f).ToString());
                }
                return (hit.distance - characterCapsule.Height * 0.5f);
            }
            if (GameManager.Instance.Debug)
                Debug.DrawRay(ray.origin, ray.direction, Color.red, 5f);
            return float.MaxValue;
        }

        /// <summary>
        /// Returns true whenever the sphere ahead of wallCheckTransform touches a climbable layer,
        /// including the frame the timer runs out and StopClimbing is called. While touching,
        /// fallTimer drains by deltaTime and the animator is set as grounded. Losing contact
        /// refills the timer, so only unbroken contact for fallAfterSlippingDuration seconds drops
        /// the character.
        /// </summary>
        public bool IsOnWall()
        {
            if (Physics.CheckSphere(wallCheckTransform.position + (transform.forward * characterCapsule.Radius), checkSphereRadius, climbableLayers))
            {
                fallTimer -= Time.deltaTime;
                if (fallTimer < 0) StopClimbing();
                else
                {
                    _animator.SetBool(_animatorHelper._animIDFreeFall, false);
                    _animator.SetBool(_animatorHelper._animIDJump, false);
                    _animator.SetBool(_animatorHelper._animIDGrounded, true);
                }
                return true;
            }
            else
            {
                _animator.SetBool(_animatorHelper._animIDFreeFall, true);
                _animator.SetBool(_animatorHelper._animIDGrounded, false);

                fallTimer = fallAfterSlippingDuration;
                return false;
            }
        }
        
        /// <summary>
        /// Checks wall from two angles, useful when the edge of player gets to the wall
        /// </summary>
        /// <returns></returns>
        private bool IsOnClimbableSurface()
        {
            // The first ray starts at the pivot and the second at ledgeCheckTransform's height;
            // both must hit.
            bool hitCross = WallCheck();
            bool hitDiagonal = WallCheck(ledgeCheckTransform.position - transform.position);

            return hitCross && hitDiagonal;            
        }

        /// <summary>
        /// Check if theres a wall forward
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        private bool WallCheck(Vector3 offset = default)
        {
            // Both rays point along transform.forward, so the offset moves only the start point,
            // not the direction; the default zero offset starts at the pivot.
            ray.direction = transform.forward;
            ray.origin = transform.position + offset;

            if (Physics.Raycast(ray, out hit, wallStayDistance, climbableLayers))
            {
                if (GameManager.Instance.Debug)
                    Debug.DrawLine(ray.origin, hit.point, Color.green);

                return true;
            }
            else
            {
                if (GameManager.Instance.Debug)
                    Debug.DrawRay(ray.origin, ray.direction * wallStayDistance, Color.red);
                return false;
            }
        }

        /// <summary>
        /// Falls back to Falling only when the pivot-height wall ray misses. If no upward-facing
        /// surface is found, or the hit collider is not a readable MeshCollider, the mode is left
        /// as it is and the search runs again next frame.
        /// </summary>
        private void DetectLedge()
        {
            if (WallCheck())
            {
                ray.direction = ledgeCheckTransform.forward;
                ray.origin = ledgeCheckTransform.position + (transform.forward * characterCapsule.Radius);

                if (LedgeDetectRays(out RaycastHit closestHit))
                {
                    // Looking up the hit triangle needs mesh data readable from the CPU, so other
                    // collider types, or meshes without read access, cannot give a grab point.
                    if (closestHit.collider is MeshCollider meshCollider && meshCollider.sharedMesh != null && meshCollider.sharedMesh.isReadable)
                    {
                        // The grab point is worked out from the ledge check position and the
                        // triangle that was hit; the bounds it used come back for the gizmos.
                        grabPoint = PlatformerUtility.Utility.GetClosestPointWithinTriangleBoundaries(
                            ledgeCheckTransform.position,
                            PlatformerUtility.Utility.GetHitTriangle(closestHit, meshCollider),
                            out triangleBoundariesDebug);

                        GrabLedge();
                        if (GameManager.Instance.Debug)
                        {
                            Debug.Log("Grab point: " + grabPoint.ToString());
                            grabPointDebug = grabPoint;
                        }
                    }
                    else if (GameManager.Instance.Debug)
                        Debug.LogError("No mesh collider found, when checking for ledges. Can't grab ledge!");
                }
            }
            else
                mode = Mode.Falling;
        }

        /// <summary>
        /// Starts at the top front of the capsule (pivot plus Height up, plus Radius forward) and
        /// casts rayAmount rays. After each cast the direction turns by totalAngleChange /
        /// (rayAmount - 1) about transform.right, tilting downward, so the last ray is
        /// totalAngleChange from forward. Only hits whose normal.y is above 0.75, roughly within 41
        /// degrees of flat, count, and the nearest one is returned.
        /// </summary>
        private bool LedgeDetectRays(out RaycastHit closestHit)
        {
            bool ledgeDetected = false;

            ray.direction = transform.forward;
            ray.origin = (transform.position) + (transform.up * characterCapsule.Height) + (transform.forward * characterCapsule.Radius);

            // Starting at float.MaxValue means the first accepted hit always replaces it; if none
            // is accepted it stays a default hit and the method returns false.
            closestHit = new RaycastHit();
            closestHit.distance = float.MaxValue;

            for (int i = 0; i < rayAmount; i++)
            {
                if (Physics.Raycast(ray, out hit, ledgeDetectDistance))
                {
                    if (hit.normal.y > 0.75f)
                    {
                        if (hit.distance < closestHit.distance)
                            closestHit = hit;

                        ledgeDetected = true;
                        if (GameManager.Instance.Debug)
                            Debug.DrawLine(ray.origin, hit.point, Color.green, 5f);
                    }
                    else if (GameManager.Instance.Debug)
                        Debug.DrawLine(ray.origin, hit.point, Color.blue, 5f);
                }
                else if (GameManager.Instance.Debug)
                    Debug.DrawRay(ray.origin, ray.direction * ledgeDetectDistance, Color.red, 5f);

                // Each turn builds on the previous direction, so the angles add up across the
                // loop.
                ray.direction = Quaternion.AngleAxis(totalAngleChange / (rayAmount - 1), transform.right) * ray.direction;
            }

            return ledgeDetected;
        }

        /// <summary>
        /// Snaps once right away; GrabbingLedge repeats the snap every frame after that.
        /// </summary>
        private void GrabLedge()
        {
            SnapPlayerToLedge();

            mode = Mode.GrabbingLedge;

            _characterController.GravityMode = PlatformerCharacterController.GravityModes.Climbing;
            _animator.SetBool(_animatorHelper._animIDOnLedge, true);
            SetClimbingAnimationState();

            if (GameManager.Instance.Debug)
                Debug.Log("Player grabbed ledge");
        }

        private void GrabbingLedge()
        {
            SnapPlayerToLedge();
        }

        /// <summary>
        /// Subtracts the offset from the pivot to the point Radius ahead of ledgeCheckTransform, so
        /// that point ends on grabPoint. smoothTime is 2 * deltaTime, about 0.033 s at 60 fps, so
        /// the pull finishes within a few frames at any frame rate. The result is written straight
        /// to the controller's transform.
        /// </summary>
        private void SnapPlayerToLedge()
        {
            float smoothTime = 2f;
            Vector3 targetPos = grabPoint - (ledgeCheckTransform.position - transform.position + transform.forward * characterCapsule.Radius);
            Vector3 newPos = Vector3.SmoothDamp(_characterController.transform.position, targetPos, ref vel, smoothTime * Time.deltaTime);
            _characterController.transform.position = newPos;
        }

        /// <summary>
        /// Draws the IsOnWall sphere, a rectangle at the grab point's height spanning X from x to y
        /// and Z from z to w of triangleBoundariesDebug, and the grab point itself.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawSphere(wallCheckTransform.position + (transform.forward * characterCapsule.Radius), checkSphereRadius);

            Gizmos.DrawLine(
                new Vector3(triangleBoundariesDebug.x, grabPointDebug.y, triangleBoundariesDebug.w),
                new Vector3(triangleBoundariesDebug.y, grabPointDebug.y, triangleBoundariesDebug.w)
            );
            Gizmos.DrawLine(
                new Vector3(triangleBoundariesDebug.y, grabPointDebug.y, triangleBoundariesDebug.w),
                new Vector3(triangleBoundariesDebug.y, grabPointDebug.y, triangleBoundariesDebug.z)
            );
            Gizmos.DrawLine(
                new Vector3(triangleBoundariesDebug.x, grabPointDebug.y, triangleBoundariesDebug.z),
                new Vector3(triangleBoundariesDebug.y, grabPointDebug.y, triangleBoundariesDebug.z)
            );
            Gizmos.DrawLine(
                new Vector3(triangleBoundariesDebug.x, grabPointDebug.y, triangleBoundariesDebug.z),
                new Vector3(triangleBoundariesDebug.x, grabPointDebug.y, triangleBoundariesDebug.w)
            );
            Gizmos.DrawSphere(grabPointDebug, .1f);
        }
    }
}
