/// <summary>
/// Adds objects under an optional name, then checks and dumps them, or clears them.
/// </summary>
public interface ILeaksChecker
{
	void AddObject(object obj, string name = "");

	void CheckAndDump();

	void Clear();
}
