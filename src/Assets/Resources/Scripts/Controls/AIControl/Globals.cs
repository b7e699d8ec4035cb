// Defense ids (ObjectCreationManager) as DefensesBehaviour names them
public static class Globals {
    /// <summary>
    /// Each id aliases an ObjectCreationManager constant, so the two sets of ids always match.
    /// Tesla ids map to energy tower ids, and the two upgraded tesla ids take the two big energy
    /// tower ids. Mines map to the heavy mine, and the power buildings map to the extra damage and
    /// extra shield ids.
    /// </summary>
    public const int ID_WALLS_EXTERNAL = ObjectCreationManager.WALL_ID, ID_MORTAR = ObjectCreationManager.MORTAR_ID,
        ID_MISSLE = ObjectCreationManager.MISSILE_ID, ID_CANNON = ObjectCreationManager.CANNON_ID,
        ID_INVISIBLE_TOWER = ObjectCreationManager.INVISIBLE_TOWER_ID, ID_TESLA_TOWER = ObjectCreationManager.ENERGY_TOWER_ID,
        ID_MINES = ObjectCreationManager.MINE_HEAVY_ID, ID_POWER_BUILDING = ObjectCreationManager.POWER_BUILDING_EXTRA_DPS_ID,
        ID_POWER_BUILDING_SHIELD = ObjectCreationManager.POWER_BUILDING_EXTRA_SHIELD_ID, ID_LASER_WALL_ENEMY = ObjectCreationManager.LASER_WALL_ID,
        ID_MORTAR_UPGRADED = ObjectCreationManager.MORTAR_BIG_ID, ID_MISSLE_UPGRADED = ObjectCreationManager.MISSILE_BIG_ID,
        ID_CANNON_UPGRADED = ObjectCreationManager.CANNON_BIG_ID, ID_INVISIBLE_TOWER_UPGRADED = ObjectCreationManager.INVISIBLE_TOWER_BIG_ID,
        ID_TESLA_TOWER_UPGRADED_ATK = ObjectCreationManager.ENERGY_TOWER_BIG_ID, ID_TESLA_TOWER_UPGRADED_SPEED = ObjectCreationManager.ENERGY_TOWER_BIG_ID_02;
}
