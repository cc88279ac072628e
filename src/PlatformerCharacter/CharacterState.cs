namespace PlatformerCharacter
{
    /// <summary>
    /// The two disabled states take control away from the player; DisabledNoGravity also stops
    /// gravity, e.g. during a critical strike.
    /// </summary>
    public enum CharacterState
    {
        Alive,
        Dead,
        DisabledGravity,
        DisabledNoGravity
    }
}
