/// <summary>
/// Pilot celebrations: Normal aliases NONE at 0, then NEW is 1 and UPGRADE is 2.
/// </summary>
public enum PilotCelebrationType
{
	NONE,
	Normal = NONE,
	NEW,
	UPGRADE
}
