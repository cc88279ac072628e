using UnityEngine;
using UnityEngine.InputSystem;

namespace PlatformerCameraController
{
    /// <summary>
    /// Scrolls a content rect vertically with the gamepad's right stick. It uses unscaled time, so
    /// it works while the game is paused.
    /// </summary>
    public class GamepadScrollView : MonoBehaviour
    {
        public float maxVerticalPosition;
        public float minVerticalPosition;
        public float currPos;

        [SerializeField] private RectTransform content;
        [SerializeField] private float scrollSpeed = 500f;

        private void Update()
        {
            if (Gamepad.current == null)
            {
                return;
            }

            currPos -= Gamepad.current.rightStick.ReadValue().y * scrollSpeed * Time.unscaledDeltaTime;
            currPos = Mathf.Clamp(currPos, minVerticalPosition, maxVerticalPosition);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, currPos);
        }
    }
}
