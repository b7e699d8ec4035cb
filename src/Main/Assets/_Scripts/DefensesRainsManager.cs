// Cone of the trembles and vibrations that rain on defenses
public static class DefensesRainsManager {
    public const float TOWER_RAIN_ANGLE = 60f;
}
