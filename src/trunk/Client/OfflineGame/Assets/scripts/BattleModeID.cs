// GlobalVariables.CURRENT_BATTLE_MODE values as SkillsManager names them
public static class BattleModeID {
	public const int LOADED_BATTLE = GlobalVariables.BATTLE_MODE_05;
}
