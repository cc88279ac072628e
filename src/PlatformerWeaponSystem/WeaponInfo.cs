using System;

namespace PlatformerWeaponSystem
{
    [Serializable]
    public class WeaponInfo
    {
        public int damage = 10;
        /// <summary>
        /// How hard a hit lands; above a target's react threshold it staggers the target.
        /// </summary>
        public float effectModifier = 0.5f;
    }

    /// <summary>
    /// Also the attack index: 0 regular, 1 secondary.
    /// </summary>
    public enum AttackType
    {
        Regular,
        Secondary
    }
}
