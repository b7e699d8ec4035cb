/*
 * Process-wide static state shared between scenes. It holds session flags, battle-mode constants
 * and nested static classes that group settings, AI flags, map navigation, PvE events, PvP handoff
 * values, battle statistics and Unity layer numbers. Being static, these values survive scene
 * loads and change only when code assigns them or calls one of the explicit Reset, reset or
 * LoadSettings methods. Only IGNORE_NEXT_TAP_ON_GRID runs code when set, and setTheTimePerLevel
 * pulls the level time from GameDataManager into the timer UI.
 */
using UnityEngine;
using SimpleJSON;


public static class GlobalVariables
{
    public static bool SHOW_UPDATE_GAME;

        public const string VERSION = "BattleEditor v0.0.29";

    //Information for the current session
    public static bool PAUSE = false;
    public static bool TACTICAL_PAUSE_USED;
    public static bool BARRIERS_ON = false;

    public static bool GAME_FINISHED = false;
    public static int LEVEL_WON = 0;

    public static float SPEED_UP_EXTRACTORS;

    public static bool TURN_ON_AUTOMATED_QUALITY_SETTINGS;

    public static LevelGeneratorData ruinLevelGenerationData;

    #region Predefined modes
    public const int BATTLE_MODE_01 = 1;
    public const int BATTLE_MODE_02 = 2;
    public const int BATTLE_MODE_03 = 3;
    public const int BATTLE_MODE_04 = 4;
    public const int BATTLE_MODE_05 = 5;    //Version from CraftStudio
    /// <summary>
    /// The tutorial and PvP modes reuse the values 3 and 4, so in a comparison they are
    /// indistinguishable from BATTLE_MODE_03 and BATTLE_MODE_04.
    /// </summary>
    public const int BATTLE_MODE_TUTORIAL = 3;
    public const int BATTLE_MODE_PVP = 4;
    #endregion


    public static string LAST_BATTLE_ID = "";

    /// <summary>
    /// Starts in mode 5.
    /// </summary>
    public static int CURRENT_BATTLE_MODE = BATTLE_MODE_05;

    /// <summary>
    /// Backing field for IGNORE_NEXT_TAP_ON_GRID; assign through the property so its pause side
    /// effect runs.
    /// </summary>
    private static bool _IGNORE_NEXT_TAP_ON_GRID;

    public static Titan[] SELECTED_TITANS;

    public static bool ALREADY_UNBLOCKING_TAP_BLOCK;

    public static bool AUTOBATTLE;

    /// <summary>
    /// A default of 30 that holds until setTheTimePerLevel overwrites it.
    /// </summary>
    public static float TIME_TO_LOOSE = 30;

    #region classes
    public static class Settings
    {
        public static bool vibration = true;

        /// <summary>
        /// Settings are stored as a JSON string under the PlayerPrefs key "options", and only
        /// "vibration" is read from it. With no saved options, vibration keeps its default of true.
        /// </summary>
        public static void LoadSettings()
        {
            if (PlayerPrefs.HasKey("options"))
            {

                string response = PlayerPrefs.GetString("options");
                JSONClass data = JSON.Parse(response).AsObject;
                GlobalVariables.Settings.vibration = data["vibration"].AsBool;
            }
        }
    }
    public static class AI
    {
        public static bool KILLEMALL;
        public static bool AUTOFIGHT = false;
    }
    /// <summary>
    /// This class holds every variable that helps us to set the device's optimization
    /// </summary>
    public static class Optimization
    {
        public static bool IS_IPAD_LOW = false;
    }
    /// <summary>
    /// This class holds the specific variables for the defense battle
    /// </summary>
    public static class Defense
    {
        public static bool GO_TO_ALLIANCES = false;
    }
    /// <summary>
    /// This class holds the specific variables for the map
    /// </summary>
    public static class Map
    {
        public static int SHOW_SECTOR = 0;
        public static PVEMode PVE_MODE = PVEMode.NORMAL;
        public static bool GO_TO_HANGAR = false;
        public static bool GO_TO_ACADEMY = false;
        public static string OPEN_ACADEMY_WITH_PILOT = string.Empty;
        public static int OPEN_HANGAR_WITH_TITAN = -1;
        public static bool GO_TO_MAIN = false;
        public static LevelGeneratorData SELECTED_LEVEL = null;
        public static string MESSAGE_TO_SHOW = "";
    }
    /// <summary>
    /// This class holds the specific variables for pve events
    /// </summary>
    public static class PveEvents
    {
        public static PVEEventData SelectedEvent = null;
        public static bool GoToPveEvents = false;

        /// <summary>
        /// Clears the selected event and the navigation flag together.
        /// </summary>
        public static void Reset()
        {
            SelectedEvent = null;
            GoToPveEvents = false;
        }
    }

    /// <summary>
    /// This class holds the variables for calculations of the PvP game mode
    /// </summary>
    public static class PvP
    {
        public static bool HAS_WON_LAST_BATTLE = true;
        public static int RANDOM_SEED = 0;
        public static JSONClass REVENGE_PLAYER_DATA = null;
        public static bool FORCE_GO_TO_MAIN_MENU = false;
        public static bool ALLIANCE_WAR_BATTLE = false;
        public static int TS_START_LOCK = 0;
        public static bool ATTACK_FROM_FACTION_BUILDING = false;
        public static string MAP_NAME;
        public static int LEVEL = 0;
        public static EnemyPlayer ENEMY_PLAYER = null;
        public static string ENEMY_USER_ID;
        public static string ENEMY_PLAYER_NAME;
        public static string RANKING;
        public static PvPMode PVP_MODE;
        public static bool IS_ALLIANCE_WARS;
        public static int T = 0;
        public static int U = 0;
        public static int TROFIEZ = 0;
        public static TrophiesData TROFIEZ_BET = null;
        public static int ARTIFACTS = 0;
        public static int PIECES = 0;
        public static bool HAS_LOST_ANY_ATTACK = false;
        public static bool StartCommandSent;
        public static PvPExitTarget EXIT_TARGET;
    }
    /// <summary>
    /// This class holds the variables for but not limit to, the player's XP gain
    /// </summary>
    public static class Statistics
    {
        public static int ALL_TURRETS;
        public static int DESTROYED_TURRETS;
        public static ObmelorDictionary<string, int> TURRETS_DESTROYED_TOTAL;
        public static int XP_EARNED;
        public static ObmelorDictionary<string, int> DESTROYED_TURRETS_BY_TYPE;

        /// <summary>
        /// Recreates both turret dictionaries and zeroes XP. ALL_TURRETS and DESTROYED_TURRETS are
        /// not touched and keep their values.
        /// </summary>
        public static void reset()
        {
            TURRETS_DESTROYED_TOTAL = new ObmelorDictionary<string, int>();

            XP_EARNED = 0;
            DESTROYED_TURRETS_BY_TYPE = new ObmelorDictionary<string, int>();
        }
    }
    /// <summary>
    /// This class holds the variables for the cheat codes.
    /// </summary>
    public static class Cheat
    {
        public static bool GOD_MODE = false;
    }
    public static class GamePlay
    {
        public const float BATTLE_UPDATE = 0.2f; // Time the battle update will happen, like updating timer UI
        public const float CAMERA_DRAG_MINIMUM = 22f;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Setting true while PAUSE is on also calls MoveTargetControl.resetTurnOffBlockGrid. Setting
    /// false, or setting while unpaused, only stores the value.
    /// </summary>
    public static bool IGNORE_NEXT_TAP_ON_GRID
    {
        get { return _IGNORE_NEXT_TAP_ON_GRID; }
        set {
            _IGNORE_NEXT_TAP_ON_GRID = value;
            if (PAUSE && value)
            {
                MoveTargetControl.instance.resetTurnOffBlockGrid();
            }
        }
    }
    #endregion

    public static string UNLOCKED_SKILL = string.Empty;

    public static bool IN_PLAY_MODE = true;

    /// <summary>
    /// Looks up the level data by the current PVE_MODE and MegaManagerBattle.LEVEL_TYPE, then
    /// refreshes the timer text, so PlayModeUIControl.instance must exist when this runs.
    /// </summary>
    public static void setTheTimePerLevel()
    {
        TIME_TO_LOOSE = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].time;
        PlayModeUIControl.instance.UpdateTimerText();
    }

    /// <summary>
    /// Here goes the description of each one of the layers 4 Unity3D
    /// </summary>
    public static class Layers
    {
        /// <summary>
        /// These numbers are used as Unity layer indices, so they have to match the project's layer
        /// list. Layers 15 and 16 are not named here.
        /// </summary>
        public const int TITAN = 8;
        public const int GRID = 9;
        public const int SLOT = 10;

        public const int DEFENSES = 11;
        public const int OBSTACLES = 12;
        public const int LASER_WALL = 13;
        public const int BLOCK = 14;
        public const int TITAN_COLLIDER = 17;
    }
}
