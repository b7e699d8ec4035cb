/// <summary>
/// Contract for objects that expose a single parameterless Cleanup call.
/// </summary>
public interface ICleanupable
{
	void Cleanup();
}
