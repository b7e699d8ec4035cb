public enum PieceCelebrationType
{
	NONE,
	NEW,
	BETTER,
	TITAN_COMPLETED
}
