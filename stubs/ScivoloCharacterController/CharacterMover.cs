// Replaces the Scivolo Character Controller's CharacterMover and MoveContact (third-party code that
// cannot be had): moves the capsule, stopped by the non-trigger colliders it meets and sliding along
// them. Colliders are taken by their bounds, as the engine stand-in's overlap checks take them.
using UnityEngine;
using DorlaBex.ScivoloCharacterController.Internal;

namespace DorlaBex.ScivoloCharacterController
{
    public struct MoveContact
    {
        /// <summary>Points from the collider towards the character.</summary>
        public Vector3 normal;
    }

    [RequireComponent(typeof(CharacterCapsule))]
    public class CharacterMover : MonoBehaviour
    {
        private const int maxContacts = 8;
        private const float minDepth = 1e-4f;

        [Header("Mode")]
        public bool isInWalkMode = true;
        /// <summary>Kept as the controller sets it: colliders are taken by their bounds, whose faces are floors, walls and ceilings, never slopes.</summary>
        public bool canClimbSteepSlope;

        [Header("Collisions")]
        [SerializeField] private LayerMask collisionLayers = Physics.DefaultRaycastLayers;
        [Tooltip("In walk mode the capsule is kept on ground this close below it")]
        [SerializeField] private float groundSnapDistance = 0.1f;

        private readonly Collider[] overlaps = new Collider[maxContacts];

        public static MoveContact[] NewMoveContactArray => new MoveContact[maxContacts];

        /// <summary>
        /// Moves in steps of half the radius; after each step the capsule is pushed out of every
        /// collider it overlaps, and the rest of the movement loses its part into that collider.
        /// </summary>
        public void Move(Vector3 movement, MoveContact[] contacts, out int contactCount)
        {
            contactCount = 0;
            var capsule = GetComponent<CharacterCapsule>();
            var ownCollider = GetComponent<Collider>();
            int steps = Mathf.Max(1, Mathf.CeilToInt(movement.magnitude / (capsule.Radius * 0.5f)));
            var step = movement / steps;

            for (int i = 0; i < steps && !step.IsShorterThan(1e-7f); i++)
            {
                transform.position += step;
                if (!OverlapChecker.CheckCapsuleOverlap(capsule.LowerCenter, capsule.UpperCenter, capsule.Radius, collisionLayers, ownCollider))
                    continue;

                int count = Physics.OverlapCapsuleNonAlloc(capsule.LowerCenter, capsule.UpperCenter, capsule.Radius, overlaps,
                    collisionLayers, QueryTriggerInteraction.Ignore);
                for (int j = 0; j < count; j++)
                {
                    if (overlaps[j] == ownCollider || !Penetration(capsule, overlaps[j].bounds, out var normal, out float depth))
                        continue;
                    transform.position += normal * depth;
                    if (Vector3.Dot(step, normal) < 0)
                        step -= normal * Vector3.Dot(step, normal);
                    if (contactCount < contacts.Length)
                        contacts[contactCount++] = new MoveContact { normal = normal };
                }
            }

            if (isInWalkMode && Physics.Raycast(capsule.LowerCenter, -transform.up, out RaycastHit ground, capsule.Radius + groundSnapDistance,
                collisionLayers, QueryTriggerInteraction.Ignore))
                transform.position -= transform.up * (ground.distance - capsule.Radius);
        }

        private static bool Penetration(CharacterCapsule capsule, Bounds bounds, out Vector3 normal, out float depth)
        {
            var point = ClosestOnSegment(capsule.LowerCenter, capsule.UpperCenter, bounds);
            var offset = point - bounds.ClosestPoint(point);
            if (!offset.IsShorterThan(minDepth))
            {
                normal = offset.normalized;
                depth = capsule.Radius - offset.magnitude;
                return depth > minDepth;
            }

            // The capsule's axis is inside the box: leave by the nearest face.
            normal = Vector3.zero;
            depth = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                foreach (float sign in new[] { -1f, 1f })
                {
                    float toFace = sign > 0 ? bounds.max[axis] - point[axis] : point[axis] - bounds.min[axis];
                    if (toFace + capsule.Radius < depth)
                    {
                        depth = toFace + capsule.Radius;
                        normal = Vector3.zero;
                        normal[axis] = sign;
                    }
                }
            }
            return true;
        }

        /// <summary>The distance from the segment to the box is convex along it, so a ternary search finds the nearest point.</summary>
        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Bounds bounds)
        {
            float low = 0, high = 1;
            for (int i = 0; i < 30; i++)
            {
                float m1 = low + (high - low) / 3, m2 = high - (high - low) / 3;
                var p1 = Vector3.Lerp(a, b, m1);
                var p2 = Vector3.Lerp(a, b, m2);
                if ((bounds.ClosestPoint(p1) - p1).sqrMagnitude <= (bounds.ClosestPoint(p2) - p2).sqrMagnitude)
                    high = m2;
                else
                    low = m1;
            }
            return Vector3.Lerp(a, b, (low + high) / 2);
        }
    }
}
