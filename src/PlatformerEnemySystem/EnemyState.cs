namespace PlatformerEnemySystem
{
    /// <summary>
    /// Patrolling is first, so a new enemy starts out patrolling.
    /// </summary>
    public enum EnemyState
    {
        Patrolling,
        Inspecting,
        Attacking,
        Disabled,
        Dead
    }
}
