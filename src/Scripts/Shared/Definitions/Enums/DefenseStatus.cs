/// <summary>
/// Defense states: IDLE (0), then UPGRADING and UPGRADED, in that order.
/// </summary>
public enum DefenseStatus
{
    IDLE = 0,
    UPGRADING,
    UPGRADED
}
