// GlobalVariables.CURRENT_BATTLE_MODE values as UITitanSkillButton names them
public static class BattleEditorMode {
	public const int AUTO = GlobalVariables.BATTLE_MODE_01, TACTICAL = GlobalVariables.BATTLE_MODE_02, MANUAL = GlobalVariables.BATTLE_MODE_03;
}
