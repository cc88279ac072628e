using UnityEngine;

namespace PlatformerWeaponSystem
{
    /// <summary>
    /// Anything a weapon can hurt.
    /// </summary>
    public abstract class DamageableBehaviour : MonoBehaviour
    {
        [Header("Health")]
        public int health;

        public abstract void OnDamageTaken(int damage, float effectModifier);
    }
}
