/// <summary>
/// Tutorial id constants, of which NONE is zero.
/// </summary>
public static class TutorialID
{
	public const int NONE = 0;
}
