// TutorialManager.activeBattleTutorial values
public static class BattleTutorialsManager {
	/// <summary>
	/// Value meaning no battle tutorial is active, taken from BattleTutorial.
	/// </summary>
	public const int NONE = BattleTutorial.NONE;
}
