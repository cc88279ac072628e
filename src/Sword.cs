using PlatformerWeaponSystem;
using UnityEngine;

/// <summary>
/// Uses only what WeaponBehaviour provides; the type marks the weapon as a sword.
/// </summary>
public class Sword : WeaponBehaviour
{

}
