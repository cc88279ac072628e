using UnityEngine;

namespace PlatformerCharacter
{
    /// <summary>
    /// The canopy shown while gliding, tilted forward with the glide speed.
    /// </summary>
    public class Parachute : MonoBehaviour
    {
        [Header("Canopy")]
        [SerializeField] private GameObject canopy;
        [SerializeField] private float maxForwardTilt = 20f;

        /// <param name="normalizedVelocity">Forward glide speed, 0 to 1 of the maximum.</param>
        public void Equip(float normalizedVelocity)
        {
            canopy.SetActive(true);
            canopy.transform.localRotation = Quaternion.Euler(maxForwardTilt * normalizedVelocity, 0f, 0f);
        }

        public void UnEquip()
        {
            canopy.SetActive(false);
        }
    }
}
