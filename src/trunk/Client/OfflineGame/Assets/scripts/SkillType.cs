// Skill.type values as SkillsManager names them
public static class SkillType {
	public const int DEFFAULT = 0, Charge = 3, MissileRain = 4, LaserBeam = 8, Repair = 10, FriendlyShield = 15,
		GenericLeaderAura = 16, Slip = 17, WeaponsSystemsCG = 22, Vibration = 23, Tremble = 24;
}
