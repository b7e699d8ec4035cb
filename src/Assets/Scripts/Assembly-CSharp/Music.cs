/// <summary>
/// Music track ids with explicit values 0, 1 and 2.
/// </summary>
public enum Music
{
	MID_MAIN_THEME_LOOP = 0,
	MID_MAIN_THEME = 1,
	MID_BATTLE = 2,
}
