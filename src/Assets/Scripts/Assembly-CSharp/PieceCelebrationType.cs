/// <summary>
/// Piece celebrations: Normal aliases NONE at 0, then NEW is 1, BETTER is 2 and TITAN_COMPLETED is
/// 3.
/// </summary>
public enum PieceCelebrationType
{
	NONE,
	Normal = NONE,
	NEW,
	BETTER,
	TITAN_COMPLETED
}
