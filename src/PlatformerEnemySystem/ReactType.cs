namespace PlatformerEnemySystem
{
    /// <summary>
    /// Sent to the animator as a float, so the order must match the animator's reactions.
    /// </summary>
    public enum ReactType
    {
        Gut
    }
}
