public enum PilotCelebrationType
{
	NONE,
	NEW,
	UPGRADE
}
