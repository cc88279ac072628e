/*
 * Shows a tip when a collider tagged "Player" enters, stays in or leaves this object's collider,
 * depending on tipTriggerType. Start turns the collider into a trigger so these trigger callbacks
 * fire. In Stay mode, ShowTip is called repeatedly for as long as the player remains inside.
 */
using UnityEngine;

namespace ScreenTipSystem {
    [RequireComponent(typeof(Collider))]
    public class TipTrigger : MonoBehaviour {
        public Tip tip;
        [SerializeField] private TipTriggerType tipTriggerType;

        private void Start() {
            GetComponent<Collider>().isTrigger = true;
        }

        private void OnTriggerEnter(Collider other) {
            if (other.CompareTag("Player") && tipTriggerType.Equals(TipTriggerType.Enter)) {
                ScreenTipManager.Instance.ShowTip(tip);
            }
        }
        private void OnTriggerStay(Collider other) {
            if (other.CompareTag("Player") && tipTriggerType.Equals(TipTriggerType.Stay)) {
                ScreenTipManager.Instance.ShowTip(tip);
            }
        }

        private void OnTriggerExit(Collider other) {
            if (other.CompareTag("Player") && tipTriggerType.Equals(TipTriggerType.Exit)) {
                ScreenTipManager.Instance.ShowTip(tip);
            }
        }
    }
}
