// TutorialManager.activeBattleTutorial values
public static class BattleTutorial {
	/// <summary>
	/// Zero, so an int field never set already reads as this.
	/// </summary>
	public const int NONE = 0;
}
