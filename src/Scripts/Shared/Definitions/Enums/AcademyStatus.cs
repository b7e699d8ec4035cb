/// <summary>
/// Academy states: IDLE (0), then UPGRADING and UPGRADED, in that order.
/// </summary>
public enum AcademyStatus
{
    IDLE = 0,
    UPGRADING,
    UPGRADED
}
