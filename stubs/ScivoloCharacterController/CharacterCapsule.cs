// Replaces the Scivolo Character Controller's CharacterCapsule (third-party code that cannot be had):
// the character's capsule, upright along the transform's up, with its bottom at the transform's position.
using UnityEngine;

namespace DorlaBex.ScivoloCharacterController
{
    public class CharacterCapsule : MonoBehaviour
    {
        [Header("Capsule")]
        [SerializeField] private float height = 2f;
        [SerializeField] private float radius = 0.5f;

        public float Height => height;
        public float Radius => radius;

        internal Vector3 LowerCenter => transform.position + transform.up * radius;
        internal Vector3 UpperCenter => transform.position + transform.up * (height - radius);
    }
}
