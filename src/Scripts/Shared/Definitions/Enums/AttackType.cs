/// <summary>
/// COUNT (3) comes after NONE, so it counts NONE among the three values.
/// </summary>
public enum AttackType
{
    MELEE = 0,
    RANGED,
    NONE,
    COUNT
}
