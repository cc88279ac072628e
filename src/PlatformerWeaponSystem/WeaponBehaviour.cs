using UnityEngine;

namespace PlatformerWeaponSystem
{
    /// <summary>
    /// The blade's trigger collider; it reports every damageable it touches to the wielder's
    /// WeaponManager, which decides whether the touch is a hit.
    /// </summary>
    public abstract class WeaponBehaviour : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private WeaponManager weaponManager;

        /// <summary>
        /// Stay rather than Enter, so a target already inside when the damage window opens is hit
        /// too; the manager keeps it to one hit a swing.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (other.isTrigger)
            {
                return;
            }

            var target = other.GetComponentInParent<DamageableBehaviour>();
            if (target != null)
            {
                weaponManager.Hit(target);
            }
        }
    }
}
