/*
 * Shows a single tip on screen. ShowTip sets the text, activates the tip object and starts a
 * countdown from the tip's duration, and Update hides the object once the countdown reaches zero.
 */
using TMPro;
using UnityEngine;

namespace ScreenTipSystem {
    /// <summary>
    /// Shows one tip at a time on screen; a new tip replaces the current one and restarts the time.
    /// </summary>
    public class ScreenTipManager : MonoBehaviour {
        public static ScreenTipManager Instance { get; private set; }

        [Header("References")]
        [SerializeField] private GameObject tipObject;
        [SerializeField] private TextMeshProUGUI tipText;

        private float timer;

        private void Awake() {
            if (Instance != null && Instance != this) {
                // Removes only this component and leaves its GameObject in place.
                Destroy(this);
            } else {
                Instance = this;
            }
        }

        private void Update() {
            // With a duration of zero or less, the countdown never starts, so the tip stays until
            // another replaces it. Time.deltaTime is scaled, so the countdown halts while the time
            // scale is zero.
            if (timer > 0) {
                timer -= Time.deltaTime;
                if (timer <= 0) {
                    tipObject.SetActive(false);
                }
            }
        }

        public void ShowTip(Tip tip) {
            tipText.text = tip.text;
            tipObject.SetActive(true);
            timer = tip.duration;
            if (GameManager.Instance.Debug) {
                Debug.Log($"Tip shown: {tip.text}");
            }
        }
    }
}
