/*
 * Reports whether a capsule, widened by a small margin so that touching counts, overlaps any
 * non-trigger collider in the mask other than one given collider.
 */
using UnityEngine;

namespace DorlaBex.ScivoloCharacterController.Internal
{
    public static class OverlapChecker
    {
        private const float overlapMargin = 0.001f;

        /// <summary>
        /// Two slots are enough, because a second hit must be some other collider.
        /// </summary>
        private static readonly Collider[] colliders = new Collider[2];

        public static bool CheckCapsuleOverlap(in Vector3 lowerCenter, in Vector3 upperCenter, float radius,
            LayerMask collisionMask, Collider colliderToIgnore)
        {
            int count = Physics.OverlapCapsuleNonAlloc(lowerCenter, upperCenter, radius + overlapMargin, colliders,
                collisionMask, QueryTriggerInteraction.Ignore);

            return count > 1 || count == 1 && colliders[0] != colliderToIgnore;
        }
    }
}
