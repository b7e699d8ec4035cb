/// <summary>
/// Contract for objects that expose a parameterless Init call.
/// </summary>
public interface IInitializable
{
	void Init();
}
