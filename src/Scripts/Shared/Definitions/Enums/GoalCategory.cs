/// <summary>
/// Goal categories BATTLE (0), TITANS, UPGRADE and DAILY (3).
/// </summary>
public enum GoalCategory
{
    BATTLE = 0,
    TITANS,
    UPGRADE,
	DAILY
}
