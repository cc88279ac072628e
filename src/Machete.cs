/*
 * Weapon type that adds no members; everything comes from WeaponBehaviour.
 */
using PlatformerWeaponSystem;
using UnityEngine;

public class Machete : WeaponBehaviour
{

}
