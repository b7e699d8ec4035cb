/// <summary>
/// Forge states from IDLE (0) to UPGRADED (7), with IDLE as the default.
/// </summary>
public enum ForgeStatus
{
    IDLE = 0,
    WORKING,
    GAMBLING,
    WAITING_TO_COLLECT,
    FADING,
    FADING_RANDOM,
    UPGRADING,
    UPGRADED
}
