using System.Collections.Generic;
using PlatformerCharacter;
using PlatformerSaveSystem;
using PlatformerWeaponSystem;
using UnityEngine;

/// <summary>
/// A crate holding gold. Breaking it bursts the gold out as particles the player collects.
/// </summary>
public class DestroyableContainer : DamageableBehaviour
{
    [Header("Gold")]
    public int gold = 20;
    [SerializeField] private Color goldColor = new Color(1f, 0.8f, 0.2f);
    /// <summary>
    /// Must match the particle pool's burst count, so each particle carries one gold.
    /// </summary>
    [SerializeField] private int particlesPerBurst = 20;

    public override void OnDamageTaken(int damage, float effectModifier)
    {
        health -= damage;
        if (GameManager.Instance.Debug)
        {
            Debug.Log($"{name} took {damage} damage, health left: {health}");
        }

        if (health <= 0)
        {
            Break();
        }
    }

    private void Break()
    {
        ParticleSystemPool.Instance.PlayEffects(
            new List<Vector3> { transform.position },
            new List<Quaternion> { transform.rotation },
            new List<float> { gold / (float)particlesPerBurst },
            new List<Color> { goldColor });

        CharacterEffects.GoldInAir += gold;

        if (TryGetComponent(out PersistentObject persistentObject))
        {
            persistentObject.OnDestroyed();
        }

        gameObject.SetActive(false);
    }
}
