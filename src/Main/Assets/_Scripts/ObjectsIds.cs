// Object ids as BattleComponent names them; 3, 9 and 21 are switched on by number there, so the rocket and arc lasers have their own ids
public static class ObjectsIds {
    public const int WALL = ObjectCreationManager.WALL_ID, LAUNCHER = ObjectCreationManager.MORTAR_ID, BALLISTA = ObjectCreationManager.CANNON_ID,
        TITAN_TANK = ObjectCreationManager.TITAN_TANK_ID, TITAN_RANGED_ATTACKER = ObjectCreationManager.TITAN_RANGE_ID,
        MECH_TECH = ObjectCreationManager.TITAN_SUPPORT_ID, ROCKET = ObjectCreationManager.MISSILE_BIG_ID,
        TANK_BIG = ObjectCreationManager.CANNON_BIG_ID, ARC_LASER = 24, ARC_LASER_BIG = 25;
}
