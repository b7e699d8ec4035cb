/// <summary>
/// NORMAL aliases GRASS (0), so CRYSTAL is 1 and THUNDRA is 6.
/// </summary>
public enum EnviroTypes
{
    GRASS = 0,
    NORMAL = GRASS,
    CRYSTAL,
    CRYSTAL_EVO_1,
    ALLIANCE,
    GRASS_EVO_1,
    LAVA,
    THUNDRA
}
