namespace ScreenTipSystem {
    /// <summary>
    /// Which trigger message of a TipTrigger shows its tip.
    /// </summary>
    public enum TipTriggerType {
        Enter,
        Stay,
        Exit
    }
}
