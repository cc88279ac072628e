using System.Collections.Generic;
using UnityEngine;

namespace PlatformerWeaponSystem
{
    /// <summary>
    /// Deals the weapon's damage during the swing's damage window, once per target per swing.
    /// </summary>
    public class WeaponManager : MonoBehaviour
    {
        [Header("Weapon")]
        public WeaponInfo weaponInfo;

        [Header("Read Only")]
        public bool dealingDamage;

        private readonly HashSet<DamageableBehaviour> hitThisSwing = new HashSet<DamageableBehaviour>();
        private DamageableBehaviour self;

        private void Awake()
        {
            self = GetComponent<DamageableBehaviour>();
        }

        /// <summary>
        /// Called by the attack clip's animation event when the damage window opens.
        /// </summary>
        public void StartDealingDamage()
        {
            dealingDamage = true;
            hitThisSwing.Clear();
        }

        public void StopDealingDamage()
        {
            dealingDamage = false;
        }

        public void Hit(DamageableBehaviour target)
        {
            if (!dealingDamage || target == self || hitThisSwing.Contains(target))
            {
                return;
            }

            hitThisSwing.Add(target);
            target.OnDamageTaken(weaponInfo.damage, weaponInfo.effectModifier);

            if (GameManager.Instance.Debug)
            {
                Debug.Log($"{name} hit {target.name} for {weaponInfo.damage} damage");
            }
        }
    }
}
