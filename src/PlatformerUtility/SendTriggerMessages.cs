/*
 * Forwards this object's trigger Enter and Stay messages to UnityEvents, so components elsewhere
 * can react to them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PlatformerUtility
{
    /// <summary>
    /// Passes this object's trigger messages on to listeners elsewhere.
    /// </summary>
    public class SendTriggerMessages : MonoBehaviour
    {
        public UnityEvent<Collider> onTriggerEnter = new UnityEvent<Collider>();
        public UnityEvent<Collider> onTriggerStay = new UnityEvent<Collider>();

        private void OnTriggerEnter(Collider other)
        {
            onTriggerEnter.Invoke(other);
        }

        /// <summary>
        /// Unity sends Stay on each physics step while the colliders overlap, so listeners are
        /// called repeatedly.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            onTriggerStay.Invoke(other);
        }
    }
}
