/// <summary>
/// A single callback, StopedMoving, for when movement ends.
/// </summary>
public interface IMovable
{
	void StopedMoving();
}
