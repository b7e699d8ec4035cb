/// <summary>
/// Extractor states from IDLE (0) to UPGRADED (4), with IDLE as the default.
/// </summary>
public enum ExtractorStatus
{
    IDLE = 0,
    WORKING,
    WAITING_TO_COLLECT,
    UPGRADING,
    UPGRADED
}
