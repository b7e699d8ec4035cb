/// <summary>
/// Forge outcome kinds, from PIECE (0) to NOTHING (3).
/// </summary>
public enum ForgeResult
{
    PIECE = 0,
    PILOT_CARD,
    ARTIFACT,
    NOTHING
}
