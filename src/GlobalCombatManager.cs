using UnityEngine;

/// <summary>
/// Scene-wide singleton holding the combat and stealth tuning shared by the player and enemies.
/// </summary>
public class GlobalCombatManager : MonoBehaviour
{
    public static GlobalCombatManager Instance { get; private set; }

    [Header("Character")]
    public float characterAttackAngularSpeedModifier = 0.25f;
    public float characterAttackMovementSpeedModifier = 0.5f;
    public float characterReactThreshold = 1f;

    [Header("Enemy")]
    [SerializeField] private float enemyCorrectAttackDistance = 1.5f;
    public float EnemyCorrectAttackDistance => enemyCorrectAttackDistance;
    public float enemyAttackRangeThreshold = 0.5f;
    public float enemyAttackAngleThreshold = 30f;
    public float enemyAttackMovementSpeedModifier = 0.5f;
    public float enemyReactThreshold = 1f;

    [Header("Kick")]
    public float kickDuration = 0.5f;
    public float kickStrength = 10f;
    public float kickCooldown = 1.5f;
    /// <summary>
    /// Sampled from 0 at the start of the kick to 1 at its end.
    /// </summary>
    public AnimationCurve kickVelocityOverTime = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));

    [Header("Stealth")]
    public float maxDistanceToShowAwarenessMeter = 20f;
    public float hearingToAttackingMaxDistance = 10f;

    [Header("Testing")]
    public bool testing;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
}
