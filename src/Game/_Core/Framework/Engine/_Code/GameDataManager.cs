/*
 * Loads the game's static configuration from JSON files in Application.persistentDataPath into one
 * shared object, then answers lookups over that data for the rest of the game. Init logs an
 * analytics attempt, runs ParseConfig, and on success tells ConnectionManager that the globals are
 * parsed and logs a second analytics event. ParseConfig calls the Load methods in a fixed
 * sequence. Each loader reads one file with StreamReader, parses it with SimpleJSON and replaces
 * the public fields it owns, so running a loader again rebuilds those fields from the file. Some
 * loaders read data filled by earlier ones, and the query methods near the end only read these
 * fields, so they need ParseConfig to have run first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.IO;
using System.Xml.Serialization;


/// <summary>
/// Holds every parsed configuration table as a field. Callers reach the shared copy through
/// Instance, and most fields stay null until the loader that owns them has run.
/// </summary>
public class GameDataManager
{
	/// <summary>
	/// Backing field for the lazily created shared instance. It stays null until Instance is read
	/// for the first time.
	/// </summary>
	private static GameDataManager _instance = null;

	/// <summary>
	/// Reward scaling used for replayed, completed colonies. Both multipliers are 1 until
	/// LoadDefenseBuildingDataNewOrder overwrites them with the second_battle and
	/// second_battle_player_xp constants from pve.json.
	/// </summary>
	public float CompletedColoniesResourcesMultiplier = 1;
	public float CompletedColoniesPlayerXPMultiplier = 1;

	public GameDataManager ()
	{			
	}

	/// <summary>
	/// Creates the object on the first read and returns that same object on every later read. The
	/// constructor is public, so code that calls new GameDataManager() directly gets a separate,
	/// empty object that does not share these fields.
	/// </summary>
	public static GameDataManager Instance{
		get {
			if ( _instance == null ) {
				_instance = new GameDataManager ();
				
			}
			return _instance;
		}
	}
	
	public PVEEventsManager pveEventsManager;
	/// <summary>
	/// Map rewards grouped by kind (FIRST_TIME, FOR_100_PERCENT, ANY_OTHER), each keyed by the
	/// integer map key from pve.json. LoadMapRewards fills it.
	/// </summary>
	public ObmelorDictionary<MapRewardsType, ObmelorDictionary<int, MapRewards>> mapRewardsData;
	public JSONClass offersConst;
	/// <summary>
	/// Offer definitions grouped by OfferTypes and keyed by the JSON key of each offer.
	/// PLAYER_LEVEL_UP and DOLLARS_SPENT come from store.json, and LAST_PART, TITAN_COMPLETED and
	/// TITAN_CLAIM come from offers.json.
	/// </summary>
	public ObmelorDictionary<OfferTypes, ObmelorDictionary<string, JSONClass>> offers;
	JSONClass config;
	/// <summary>
	/// One BuildingData per building type. LoadBuildings creates them and GetBuildingByType returns
	/// them, so they are null before ParseConfig runs.
	/// </summary>
	BuildingData _hangar;
	BuildingData _defense;
	BuildingData _extractorTitianum;
	BuildingData _extractorUranium;
	BuildingData _academy;
	BuildingData _mainBase;
	BuildingData _alliances;
	BuildingData _forge;
	BuildingData _market;
	/// <summary>
	/// Forge packages keyed by package id. Each one holds its costs, its reward caps and its rolls
	/// list sorted by ascending key.
	/// </summary>
	public ObmelorDictionary<int, ForgeBoxData> forgeBoxes;
	/// <summary>
	/// Inverse of the unlock table in player.json: it maps each unlock name to the integer key it
	/// was stored under, so callers can look up the key for a name.
	/// </summary>
	public ObmelorDictionary<string, int> unlocksBitValues;
	public ObmelorDictionary<int, SpeedUp> speedUps;
	public ObmelorDictionary<int, PlayerLevel> playerXp;
	/// <summary>
	/// Highest player level, read from const.level_max in player.json. It is independent of how
	/// many entries playerXp holds.
	/// </summary>
	public int playerXpMax;
	public ObmelorDictionary<int, int> pvpEnviro;
	public AllianceData allianceData;
	public ObmelorDictionary<int, int> sectorAmbience;
	public ObmelorDictionary<int, JSONClass> warPiecesDefinition;
	/// <summary>
	/// War pilot rewards keyed by integer id. Each value pairs a pilot name with an amount.
	/// </summary>
	public ObmelorDictionary<int, KeyValuePair<string, int>> warPilotsDefinition;
	public Hashtable titanParts;
	public JSONClass chances;
	public ObmelorDictionary<TitanCategory, List<PieceColorData>> piecesColors;
	public ObmelorDictionary<string, TitanPart> partInfo;
	/// <summary>
	/// Each chance table below maps an integer key (such as a forge level) to an inner table of
	/// outcome name to chance. The Parse methods scale the JSON fractions by 10000 and round them,
	/// so 0.25 becomes 2500 and 0.0001 becomes 1.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> forgeResultChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> collectionChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> titanPartTypeChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> rarityChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> artifactChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> cardChances;
	/// <summary>
	/// Per-key reference values read from the forge rolls section as plain integers, not scaled
	/// like the chance tables.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> chancesReferences;
	/// <summary>
	/// Piece stat coefficients by titan class, then by the JSON key under that class's forge
	/// section, then by modification X, Y or Z. Values are read as unsigned integers.
	/// </summary>
	public ObmelorDictionary<TitanClass, ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>> pieceStats;
	public ObmelorDictionary<int, int> assemblerLimits;
	public ObmelorDictionary<string, float> assemblerPowerModifiers;
	/// <summary>
	/// Assembler collection costs, one array per cost_collect entry, laid out as {key, t, u, time}
	/// and kept in the enumeration order of the JSON object.
	/// </summary>
	public List<int[]> assemblerCosts;
	public Dictionary<TitanSubCategory, uint> titanPartsRarityConst;
	/// <summary>
	/// Power multipliers and constants per titan category and modification. The multipliers are
	/// stored JSON integers times 0.001, and the constants are stored as read. FillPowerByCategory
	/// fills both.
	/// </summary>
	public Dictionary<TitanCategory, Dictionary<TitanPartModification, float>> titanCategoryMultiplier;
	public Dictionary<TitanCategory, Dictionary<TitanPartModification, uint>> titanCategoryConst;
	public ObmelorDictionary<string, DefenseStats> defensesStats;
	public ObmelorDictionary<int, int> hangarTeamLimits;
	public ObmelorDictionary<TitanClass, StatsByClass> statsByClass;
	/// <summary>
	/// Latest extractor state from a server response, keyed "t" and "u". Each value is {level,
	/// start timestamp}. LoadExtractorsResponseData replaces it on each call.
	/// </summary>
	public ObmelorDictionary<string, int[]> extractorsBuildingsBackEndResponseData;
	public ExtractorBuildingData TitaniumExtraction;
	public ExtractorBuildingData UraniumExtraction;
	public int MaxTitanium;
	public int MaxUranium;
	public ObmelorDictionary<string, SkillsParams> skills;
	public ObmelorDictionary<string, DefensesDescriptionClass> defensesDescritpionData;
	/// <summary>
	/// Level layout and reward data by PVE mode and level id. The normal table is the one searched
	/// by most query methods at the end of the class.
	/// </summary>
	public ObmelorDictionary<PVEMode, ObmelorDictionary<int, LevelGeneratorData>> levelGeneratorData;
	public ObmelorDictionary<int, UnlockData> UnlockDict;
	/// <summary>
	/// Raw map JSON per level, by PVE mode. GetLevelsContainingArtifact reads each entry's
	/// reward_artifact object from it.
	/// </summary>
	public ObmelorDictionary<PVEMode, ObmelorDictionary<int, JSONClass>> levelArtifacts;
	public ObmelorDictionary<int, AcademyData> academyData;
	public SkillPointsData skillPointsData;
	public List<KeyValuePair<int,int>> speedupCost;
	public ObmelorDictionary<int, ObmelorDictionary<int, TutorialStepData>> battletutorialSteps;
	public ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStepData>> contextTutorialSteps;
	public JSONClass tutorialConsts;
	/// <summary>
	/// Mini tutorial number per normal level id. Only normal maps that carry a minitut key get an
	/// entry.
	/// </summary>
	public ObmelorDictionary<int,int> minitutorialsLevels;
	/// <summary>
	/// Goals per category and goal id. An entry can be null when CreateSpecifcGoal meets an unknown
	/// type.
	/// </summary>
	public ObmelorDictionary<GoalCategory, ObmelorDictionary<int, Goal>> goals;
	public ObmelorDictionary<string, JSONArray> achievementGroups;
	public GoalsConst goalsConst;
	public ObmelorDictionary<int, RepairCost> repairCost;
	public ObmelorDictionary<int, int> pilotLevelMax;
	public ObmelorDictionary<int, int> unlockPoints;
	public ObmelorDictionary<string, PilotData> pilots;
	public ObmelorDictionary<string, TurretModelData> turretModels;
	/// <summary>
	/// Platform store entries from the android section of store.json, keyed by the integer form of
	/// their JSON key. OldStorePackageBuilder reads this table together with storePackages.
	/// </summary>
	public ObmelorDictionary<int, JSONClass> storeGeneralData;
	public ObmelorDictionary<int, StoreElementData> storePackages;
	/// <summary>
	/// Builds a map from the value of field sname in each store entry whose type is "packages" to
	/// the package with the same integer key in storePackages. The first store entry found for a
	/// given value wins, and later duplicates are dropped. The map is kept in the toReturn field,
	/// so after the first call every call returns that same map, whatever sname it is given.
	/// </summary>
	public ObmelorDictionary<string, StoreElementData> OldStorePackageBuilder(string sname) 
	{
		if (toReturn != null) 
		{
			return toReturn;
		}
		toReturn = new ObmelorDictionary<string, StoreElementData>();
		
		// Each entry is logged as it is scanned. A packages entry whose key has no storePackages
		// entry fails at the storePackages lookup below.
		foreach (KeyValuePair<int, JSONClass> info in storeGeneralData) 
		{
			Debug.Log (info.Key + " | " +info.Value.ToString ());
			if (info.Value["type"].Value == "packages") 
			{
				StoreElementData element = storePackages[info.Key];
				Debug.Log (info.Value[sname].Value);
				if (!toReturn.ContainsKey(info.Value[sname].Value)) 
				{
					toReturn.Add(info.Value[sname].Value, element);
				}
			}
		}
		
		return toReturn;
	}
	
	/// <summary>
	/// Cache filled by OldStorePackageBuilder. Nothing else in this class resets it, so it still
	/// holds the old map after LoadStoreElements runs again.
	/// </summary>
	ObmelorDictionary<string, StoreElementData> toReturn;

	public ObmelorDictionary<string,DefenseData> defensesData;
	public int defensesPointsToUnlock;
	public int numEvos;
	public int resetPointsCredits;
	public int defensesLevelMax;
	/// <summary>
	/// Defense building data per building level from defense.json. GetTurretUnlockLevel and
	/// GetNewTurrets read the per-turret counts stored in each entry.
	/// </summary>
	public ObmelorDictionary<int,DefenseBuildingData> defenseBuildingData;
	public ScoutsPointData scoutsPointData;
	public ObmelorDictionary<int, PVPStartData> pvpStartData;
	public ObmelorDictionary<int,PVPEndData> pvpEndData;
	public ObmelorDictionary<int, TrophiesData> pvpTrophies;
	public ObmelorDictionary<int, int> pvpRewardsBattleLevel;
	/// <summary>
	/// PVP forge rewards by world id, then by battle level. Each list holds (package id, value)
	/// pairs taken from that world's forge_packages_&lt;battle level&gt; object.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<int, List<KeyValuePair<int,int>>>> pvpForgeRewards;
	/// <summary>
	/// Titan collections keyed by id. titanTypesPlain holds the same objects in file order and is
	/// the list used for lookups by pilot name.
	/// </summary>
	public ObmelorDictionary<int, TitanCollectionData> titanTypes;
	public List<TitanCollectionData> titanTypesPlain;
	public JSONClass objSectors;
	public int rankingWinMax;
	public int rankingWinMin;
	public int rankingLoseMax;
	public int rankingLoseMin;
	/// <summary>
	/// Tournament reward tables keyed by "rewards_&lt;ranking&gt;". Each table maps the JSON keys
	/// of that section to their objects. Alliance tables are kept separately in
	/// pvpRewardsAlliances.
	/// </summary>
	public ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>> pvpRewards;
	public ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>> pvpRewardsAlliances;
	public ObmelorDictionary<int,int> reminderNotifications;
	public JSONClass objFuse;
	public JSONClass globals;
	
	/// <summary>
	/// The raw maps and maps_elite objects from pve.json, stored under NORMAL and ELITE.
	/// </summary>
	public ObmelorDictionary<PVEMode, JSONClass> singleMap;
	
	public AutoBattleData autoBattleData;
	
	public NewAutoBattleData newAutoBattleData;
	
	public float chancesToGetForgeReplayReward;

	public ObmelorDictionary<int, JSONClass> bossesData;

	public ObmelorDictionary<int, JSONClass> titansDefending;

	/// <summary>
	/// Level ids collected while parsing maps whose boss field is non-zero.
	/// </summary>
	public List<int> levelsWithBosses;

	public ObmelorDictionary<MarketShopType, MarketShop> marketData;
	public ObmelorDictionary<string, JSONClass> marketResources;
	public ObmelorDictionary<string, JSONClass> marketPieces;
	public ObmelorDictionary<string, JSONClass> marketPilotCards;
	public ObmelorDictionary<string, JSONClass> marketArtifacts;

	public ObmelorDictionary<int, int> maxLevelPerMedal;

	public ObmelorDictionary<string, JSONClass> storeIds;

	public JSONClass checkPoints;
	public PilotModifierData pilotModifierData;

	public int maxMedals;

	public JSONClass academyConsts;

	public PilotXPValues pilotXPValues;

	public ObmelorDictionary<int, TimeBoxData> timeBoxes;

	/// <summary>
	/// Video ad definitions grouped under "resources" and "boosters", each keyed by integer ad id.
	/// </summary>
	public ObmelorDictionary<string, ObmelorDictionary<int, IVideoAds>> videoAdsData;
	public JSONClass videoAdsConsts;
	
	
	
	/// <summary>
	/// Logs a register or login analytics event depending on ConnectionManager.register, before and
	/// after the parse. An exception from any loader stops ParseConfig, propagates out of Init, and
	/// skips both GlobalsParsed and the CONFIG_READ event.
	/// </summary>
	public void Init() {
		if ( ConnectionManager.Instance.register )
			AnalyticsManager.Instance.Register( REGISTER_EVENT.TRY_READ_CONFIG );
		else
			AnalyticsManager.Instance.Login( LOGIN_EVENT.TRY_READ_CONFIG );
		if ( ParseConfig() ) {
			ConnectionManager.Instance.GlobalsParsed();
			if ( ConnectionManager.Instance.register )
				AnalyticsManager.Instance.Register( REGISTER_EVENT.CONFIG_READ );
			else
				AnalyticsManager.Instance.Login( LOGIN_EVENT.CONFIG_READ );
		}
	}
	
	/// <summary>
	/// Runs every loader in sequence and returns true once they all finish. Several steps depend on
	/// earlier ones. LoadGlobals must precede LoadGoals, because GetGoalReward reads REWARD_ORDER
	/// from globals. LoadCollections must precede LoadAcademyData, because PilotData looks up titan
	/// ids in titanTypesPlain. LoadStoreElements runs LoadOffers itself, and LoadPVPData runs
	/// LoadTournamentRewards.
	/// </summary>
	bool ParseConfig(){
		
		// Texts load first so that LocalizationManager is set up before any later step needs it.
		LoadTexts();
		LoadGlobals();
	
		LoadBuildings();
		LoadChances();
		LoadHangarBuildingData();
		LoadDefenseBuildingDataNewOrder();
		LoadDefensesesBuilding();
		LoadCollections();
		LoadAcademyData();
		LoadExtractorsBuildingData();
		LoadFussionData();
		LoadTutorialSteps();
		LoadStoreElements();
		LoadGoals();
		LoadPVPData();
		LoadNotifications();
		LoadTurretsModels();
		LoadMarketData();
		CopyInitialTitansPhotos();
		LoadAlliance();
		LoadAutoBattleData();
		LoadPlayerXp();
		LoadItems();
		LoadTimeBoxes();
		LoadVideoAdsData();
		LoadPVEEvents();
		return true;
	}
	
	void LoadItems() 
	{
		// Every loader follows this pattern: it reads the whole file into a string, closes the
		// reader, and parses it. A missing file makes the StreamReader constructor throw, and the
		// exception passes up through ParseConfig.
		StreamReader sr = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "items"));
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass mainNode = JSON.Parse(json).AsObject;
		
		JSONClass speedupsNode = mainNode["speedups"].AsObject;
		speedUps = new ObmelorDictionary<int, SpeedUp>();
		// Each speedup is keyed by the integer form of its JSON key, so a non-numeric key throws a
		// FormatException. The active flag is the negation of the inactive field.
		foreach (KeyValuePair<string, JSONNode> keyValue in speedupsNode)
		{
			SpeedUp tmp = new SpeedUp();
			tmp.c = keyValue.Value.AsObject["c"].AsInt;
			tmp.time = keyValue.Value.AsObject["time"].AsInt;
			tmp.active = !keyValue.Value.AsObject["inactive"].AsBool;
			tmp.order = keyValue.Value.AsObject["order"].AsInt;
			speedUps.Add(int.Parse(keyValue.Key), tmp);
		}
	}
	void LoadPlayerXp()
	{
		StreamReader sr = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "player"));
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass mainNode = JSON.Parse(json).AsObject;
		
		JSONClass constNode = mainNode["const"].AsObject;
		JSONClass level2xpNode = mainNode["level2xp"].AsObject;
		JSONClass unlockBitValues = mainNode["unlock"].AsObject;
		
		playerXp = new ObmelorDictionary<int, PlayerLevel>();
		// One PlayerLevel per level key. Each holds the XP value, the raw JSON reward groups for
		// that level (artifacts, pilot_cards, resources, speedups, forge) and the unlock integer.
		foreach (KeyValuePair<string, JSONNode> keyValue in level2xpNode)
		{
			PlayerLevel tmp = new PlayerLevel();
			tmp.xp = keyValue.Value.AsObject["xp"].AsInt;
			tmp.artifacts = keyValue.Value.AsObject["artifacts"].AsObject;
			tmp.pilots = keyValue.Value.AsObject["pilot_cards"].AsObject;
			tmp.resources = keyValue.Value.AsObject["resources"].AsObject;
			tmp.speedUps = keyValue.Value.AsObject["speedups"].AsObject;
			tmp.forge = keyValue.Value.AsObject["forge"].AsObject;
			tmp.unlock = keyValue.Value.AsObject["unlock"].AsInt;
			
			playerXp.Add(int.Parse (keyValue.Key), tmp);
		}
		
		unlocksBitValues = new ObmelorDictionary<string, int>();
		// Swaps key and value. For example, an unlock object {"4": "forge"} produces
		// unlocksBitValues["forge"] = 4. Two keys with the same name would both be added under
		// that name.
		foreach (KeyValuePair<string, JSONNode> keyValue in unlockBitValues)
		{
			unlocksBitValues.Add(keyValue.Value.Value, int.Parse (keyValue.Key));
		}
		
		playerXpMax = constNode["level_max"].AsInt;
		
	}
	
	void LoadAlliance()
	{
		// Builds allianceData from alliances.json. It also fills warPiecesDefinition and
		// warPilotsDefinition, which live on this class rather than on allianceData.
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "alliances" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass mainNode = JSON.Parse( json ).AsObject;
		
		JSONClass globalNode = mainNode[ "global" ].AsObject;
		allianceData = new AllianceData();
		JSONClass costNode = mainNode["cost"].AsObject;
		// The edit cost array is ordered {t, u, c}.
		allianceData.editAllianceCost = new int[]{ costNode["t"].AsInt, costNode["u"].AsInt, costNode["c"].AsInt };
		allianceData.warsEnabled = globalNode["war"].AsBool;

		JSONClass constNode = mainNode["const"].AsObject;	
		AllianceSendResources tmpSend = new AllianceSendResources();
		tmpSend.pieces = constNode["pieces_max"].AsInt;
		tmpSend.artifacts = constNode["artifacts_max"].AsInt;
		tmpSend.t = constNode["t_max"].AsInt;
		tmpSend.u = constNode["u_max"].AsInt;
		tmpSend.time = constNode["time"].AsInt;
		// The category and rarity caps are upper-cased before Enum.Parse, so "elite" maps to
		// TitanCategory.ELITE. Enum.Parse throws when the name matches no enum member.
		tmpSend.maxQuality = (TitanCategory)System.Enum.Parse(typeof( TitanCategory ), constNode["piece_cat_max"].Value.ToUpper());
		tmpSend.maxRarity = (TitanSubCategory)System.Enum.Parse(typeof( TitanSubCategory ), constNode["piece_rarity_max"].Value.ToUpper());
		tmpSend.maxArtifactRarity = (ArtifactRarity)System.Enum.Parse(typeof( ArtifactRarity ), constNode["artifact_rarity_max"].Value.ToUpper());		
		allianceData.sendResources = tmpSend;
		
		JSONClass ranksNode = mainNode[ "rank" ].AsObject;		
		allianceData.ranks = new ObmelorDictionary<int, AllianceRanksData>();
		// Each rank key maps to its player limit and a set of boolean permissions, all read from
		// the same rank object.
		foreach (KeyValuePair<string, JSONNode> keyValue in ranksNode)
		{
			AllianceRanksData data = new AllianceRanksData();
			data.maxPlayers = keyValue.Value.AsObject["players_max"].AsInt;
			data.name = keyValue.Value.AsObject["name"].AsBool;
			data.alliance = keyValue.Value.AsObject["alliance"].AsBool;
			data.ranks = keyValue.Value.AsObject["ranks"].AsBool;
			data.accept = keyValue.Value.AsObject["accept"].AsBool;
			data.level_up = keyValue.Value.AsObject["level_up"].AsBool;
			data.defenses = keyValue.Value.AsObject["defenses"].AsBool;
			data.deploy = keyValue.Value.AsObject["deploy"].AsBool;
			data.join_war = keyValue.Value.AsObject["join_war"].AsBool;
			allianceData.ranks.Add(int.Parse(keyValue.Key), data);
		}	
		
		allianceData.warsSteps = new ObmelorDictionary<int, AllianceWarsSteps>();
		allianceData.warRewards = new ObmelorDictionary<int, ObmelorDictionary<int, AllianceWarsRewardsData>>();
		warPiecesDefinition = new ObmelorDictionary<int, JSONClass>();
		allianceData.defenseBuildingData = new ObmelorDictionary<int, DefenseBuildingData>();
		allianceData.joinWarCosts = new ObmelorDictionary<int, ForgeResources>();	
		// For each war id, this sets the three step values, the t/u join cost and a reward table
		// keyed by the integer reward key. The indexer assignments overwrite any earlier entry
		// with the same id.
		foreach (KeyValuePair<string, JSONNode> war in mainNode["wars"].AsObject)
		{
			int id = int.Parse(war.Key);
			allianceData.warsSteps[id] = new AllianceWarsSteps { step01 = war.Value["step01"].AsInt, step02 = war.Value["step02"].AsInt, step03 = war.Value["step03"].AsInt };
			allianceData.joinWarCosts[id] = new ForgeResources { t = war.Value["join"]["t"].AsInt, u = war.Value["join"]["u"].AsInt };
			allianceData.warRewards[id] = new ObmelorDictionary<int, AllianceWarsRewardsData>();
			foreach (KeyValuePair<string, JSONNode> r in war.Value["rewards"].AsObject)
				allianceData.warRewards[id][int.Parse(r.Key)] = new AllianceWarsRewardsData { c = r.Value["c"].AsInt, pieces = r.Value["pieces"].AsArray, pilots = r.Value["pilots"].AsArray };
		}
		foreach (KeyValuePair<string, JSONNode> p in mainNode["war_pieces"].AsObject)
			warPiecesDefinition[int.Parse(p.Key)] = p.Value.AsObject;
		warPilotsDefinition = new ObmelorDictionary<int, KeyValuePair<string, int>>();
		foreach (KeyValuePair<string, JSONNode> p in mainNode["war_pilots"].AsObject)
			warPilotsDefinition[int.Parse(p.Key)] = new KeyValuePair<string, int>(p.Value["pilot"].Value, p.Value["amount"].AsInt);
		allianceData.attacksDefends = new ObmelorDictionary<int, ObmelorDictionary<int, AllianceAttacksDefends>>();
		// Attack and defend allowances are nested by rank key, then by the inner integer key.
		foreach (KeyValuePair<string, JSONNode> rank in mainNode["attacks"].AsObject)
		{
			allianceData.attacksDefends[int.Parse(rank.Key)] = new ObmelorDictionary<int, AllianceAttacksDefends>();
			foreach (KeyValuePair<string, JSONNode> l in rank.Value.AsObject)
				allianceData.attacksDefends[int.Parse(rank.Key)][int.Parse(l.Key)] = new AllianceAttacksDefends { attacks = l.Value["attacks"].AsInt, defends = l.Value["defends"].AsInt };
		}
		allianceData.attacksReloadTime = constNode["attacks_reload"].AsInt;
		allianceData.warsMarginTime = constNode["margin"].AsInt;
		allianceData.attackingTime = constNode["attacking"].AsInt;
		allianceData.editingTime = constNode["editing"].AsInt;
		allianceData.flagsPerMinute = constNode["flags_minute"].AsInt;
		allianceData.updateTime = constNode["update"].AsInt;
		// Alliance defense levels use the same DefenseBuildingData shape as
		// LoadDefensesesBuilding. The slots array is copied element by element, and the per-turret
		// counts are read for a fixed list of ten turret names, so a name missing from the JSON
		// gets whatever AsInt returns for it.
		foreach (KeyValuePair<string, JSONNode> l in mainNode["defense"].AsObject)
		{
			JSONClass info = l.Value.AsObject;
			DefenseBuildingData b = new DefenseBuildingData { points = info["points"].AsInt, slot_turrets = info["slot_turrets"].AsInt, doorArmor = info["door"].AsInt, max_turrets = info["max_turrets"].AsInt, maxTitans = info["titans"].AsInt, repairCostT = info["repair_t"].AsInt, slots = new int[info["slots"].Count], turrets = new ObmelorDictionary<string, int>() };
			for (int i = 0; i < b.slots.Length; i++)
				b.slots[i] = info["slots"][i].AsInt;
			foreach (string t in new[] { "canon", "dps", "ghost", "laser", "mine", "missile", "mortar", "shield", "tesla", "wall" })
				b.turrets[t] = info[t].AsInt;
			allianceData.defenseBuildingData[int.Parse(l.Key)] = b;
		}
	}
	
	/// <summary>
	/// Finds a goal's reward by walking the REWARD_ORDER global array and taking the first
	/// reward_&lt;name&gt; field that is non-zero. For example, with order ["c","t"] and a goal
	/// holding reward_c 0 and reward_t 50, the result is ("t", 50). When every field is zero, the
	/// outputs stay as an empty string and 0. globals must already be loaded, or GetGlobal returns
	/// null here.
	/// </summary>
	void GetGoalReward( JSONClass obj, out string type, out uint value ) {
		type = string.Empty;
		value = 0;
		foreach( JSONNode n in GetGlobal( GLOBAL.REWARD_ORDER ).AsArray )
			if ( obj[ "reward_" + n.Value ].AsUInt != 0 ) {
				type = n.Value;
				value = obj[ "reward_" + n.Value ].AsUInt;
				break;
			}
	}
	
	/// <summary>
	/// Loads the four goal categories from goals.json, then the goal constants and the achievement
	/// groups. Every goal key must parse as an integer.
	/// </summary>
	void LoadGoals()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "goals" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objGoals = JSON.Parse( json ).AsObject;
		
		JSONClass objUpgrades = objGoals[ "upgrades" ].AsObject;
		JSONClass objBattles = objGoals[ "battles" ].AsObject;
		JSONClass objTitans = objGoals[ "titans" ].AsObject;
		JSONClass objDaily = objGoals[ "daily" ].AsObject;
		
		goals = new ObmelorDictionary<GoalCategory, ObmelorDictionary<int, Goal>>();
		goals[ GoalCategory.UPGRADE ] = new ObmelorDictionary<int, Goal>();
		goals[ GoalCategory.BATTLE ] = new ObmelorDictionary<int, Goal>();
		goals[ GoalCategory.TITANS ] = new ObmelorDictionary<int, Goal>();
		goals[ GoalCategory.DAILY ] = new ObmelorDictionary<int, Goal>();
		
		// Upgrade and battle goals pass a time of 0. The titans and daily loops below read a time
		// field from each goal instead.
		foreach ( KeyValuePair<string, JSONNode> keyValue in objUpgrades.AsObject ) {
			int id = int.Parse( keyValue.Key );
			string type = keyValue.Value[ "type" ].Value;
			GoalCategory cat = GoalCategory.UPGRADE;
			string rewardType; uint rewardValue;
			GetGoalReward( keyValue.Value.AsObject, out rewardType, out rewardValue );
			Goal goal = CreateSpecifcGoal( id, cat, keyValue.Value[ "params" ].AsObject, type, rewardType, rewardValue, 0, keyValue.Value[ "order" ].AsInt );
			goals[ cat ].Add( id, goal );
		}
		
		foreach ( KeyValuePair<string, JSONNode> keyValue in objBattles.AsObject ) {
			int id = int.Parse ( keyValue.Key );
			string type = keyValue.Value[ "type" ].Value;
			GoalCategory cat = GoalCategory.BATTLE;
			string rewardType; uint rewardValue;
			GetGoalReward( keyValue.Value.AsObject, out rewardType, out rewardValue );
			Goal goal = CreateSpecifcGoal( id, cat, keyValue.Value[ "params" ].AsObject, type, rewardType, rewardValue, 0, keyValue.Value[ "order" ].AsInt );
			goals[ cat ].Add( id, goal );
		}
		
		foreach ( KeyValuePair<string, JSONNode> keyValue in objTitans.AsObject ) {
			int id = int.Parse ( keyValue.Key );
			string type = keyValue.Value[ "type" ].Value;
			GoalCategory cat = GoalCategory.TITANS;
			int time = keyValue.Value[ "time" ].AsInt;
			string rewardType; uint rewardValue;
			GetGoalReward( keyValue.Value.AsObject, out rewardType, out rewardValue );
			Goal goal = CreateSpecifcGoal( id, cat, keyValue.Value[ "params" ].AsObject, type, rewardType, rewardValue, time, keyValue.Value[ "order" ].AsInt );
			goals[ cat ].Add( id, goal );
		}
		
		foreach ( KeyValuePair<string, JSONNode> keyValue in objDaily.AsObject ) {
			int id = int.Parse ( keyValue.Key );
			string type = keyValue.Value[ "type" ].Value;
			GoalCategory cat = GoalCategory.DAILY;
			int time = keyValue.Value[ "time" ].AsInt;
			string rewardType; uint rewardValue;
			GetGoalReward( keyValue.Value.AsObject, out rewardType, out rewardValue );
			Goal goal = CreateSpecifcGoal( id, cat, keyValue.Value[ "params" ].AsObject, type, rewardType, rewardValue, time, keyValue.Value[ "order" ].AsInt );
			goals[ cat ].Add( id, goal );
		}
		
		goalsConst = new GoalsConst( objGoals[ "const" ].AsObject );
		
		achievementGroups = new ObmelorDictionary<string, JSONArray>();
		JSONClass objAchievements = objGoals[ "achievements" ].AsObject;
		foreach ( KeyValuePair<string, JSONNode> keyValue in objAchievements )
			achievementGroups.Add( keyValue.Key, keyValue.Value.AsArray );
	}
	
	/// <summary>
	/// Chooses the Goal subclass from the type string. Each "_daily" type builds the same class as
	/// its base type but passes true for the extra flag. "skill" uses a constructor without that
	/// flag, and the autobattle and PVP types exist only as daily goals. An unknown type logs an
	/// error and returns null, which the caller still stores.
	/// </summary>
	Goal CreateSpecifcGoal( int id, GoalCategory cat, JSONClass data, string type, string rewardType, uint rewardValue, int time, int order )
	{
		Goal goal = null;
		switch ( type ) {
		case "map":
			goal = new GoalMap( id, cat, data, type, rewardType, rewardValue, time, false, order );
			break;
		case "map_daily":
			goal = new GoalMap( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "battle":
			goal = new GoalBattle( id, cat, data, type, rewardType, rewardValue, time, false, order );
			break;
		case "destroy_turrets_daily":
			goal = new GoalBattle( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "building":
			goal = new GoalBuilding( id, cat, data, type, rewardType, rewardValue, time, false, order );
			break;
		case "building_daily":
			goal = new GoalBuilding( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "titan":
			goal = new GoalTitan( id, cat, data, type, rewardType, rewardValue, time, false, order );
			break;
		case "titan_daily":
			goal = new GoalTitan( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "pilot":
			goal = new GoalPilot( id, cat, data, type, rewardType, rewardValue, time, false, order );
			break;
		case "pilot_daily":
			goal = new GoalPilot( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "skill":
			goal = new GoalSkill( id, cat, data, type, rewardType, rewardValue, time, order );
			break;
		case "piece":
			goal = new GoalPiece( id, cat, data, type, rewardType, rewardValue, time, false, order );
			break;
		case "piece_daily":
			goal = new GoalPiece( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "autobattle_daily":
			goal = new GoalAutoBattle( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "play_pvp_daily":
			goal = new GoalPlayPVP( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		case "win_pvp_daily":
			goal = new GoalWinPVP( id, cat, data, type, rewardType, rewardValue, time, true, order );
			break;
		default:
			Debug.LogError( "Type of goal " + type + "not found.." );
			break;
		}
		return goal;
	}
	
	/// <summary>
	/// Loads tutorial.json. The checkpoint manager is set on TutorialManager.instance, so that
	/// instance must exist before this runs. Battle tutorials are stored under keys 1 to 3, and
	/// each context tutorial is stored under its enum value.
	/// </summary>
	void LoadTutorialSteps()
	{
	
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "tutorial" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objTutorial = JSON.Parse( json ).AsObject;
		checkPoints = objTutorial["checkpoints"].AsObject;
		TutorialManager.instance.checkPointsManager = new CheckPointsManager(checkPoints);
		battletutorialSteps = new ObmelorDictionary<int, ObmelorDictionary<int, TutorialStepData>>();
		battletutorialSteps.Add(1, GetTutorial(objTutorial, "battle_01"));
		battletutorialSteps.Add(2, GetTutorial(objTutorial, "battle_02"));
		battletutorialSteps.Add(3, GetTutorial(objTutorial, "battle_03"));
	
		contextTutorialSteps = new ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStepData>>();				
		contextTutorialSteps.Add(ContextTutorials.TITAN_DEPLOYMENT,  GetTutorial(objTutorial, "titan_deployment"));
		contextTutorialSteps.Add(ContextTutorials.SPEEDUPS,  GetTutorial(objTutorial, "speedups"));
		contextTutorialSteps.Add(ContextTutorials.RANKUP,  GetTutorial(objTutorial, "rankup"));
		contextTutorialSteps.Add(ContextTutorials.PILOT_UPGRADE,  GetTutorial(objTutorial, "pilot_upgrade"));
		contextTutorialSteps.Add(ContextTutorials.GO_TO_DEFENSE,  GetTutorial(objTutorial, "go_to_defense"));
		contextTutorialSteps.Add(ContextTutorials.DEFENSE,  GetTutorial(objTutorial, "defense"));		
		contextTutorialSteps.Add(ContextTutorials.ALLIANCES,  GetTutorial(objTutorial, "alliances"));
		contextTutorialSteps.Add(ContextTutorials.FUSER,  GetTutorial(objTutorial, "fuser"));		
		contextTutorialSteps.Add(ContextTutorials.GO_TO_PVP,  GetTutorial(objTutorial, "go_to_pvp"));
		contextTutorialSteps.Add(ContextTutorials.PVP,  GetTutorial(objTutorial, "pvp"));
		contextTutorialSteps.Add(ContextTutorials.ALLIANCES_MAIN,  GetTutorial(objTutorial, "alliances_main"));
		contextTutorialSteps.Add(ContextTutorials.GO_TO_ACADEMY,  GetTutorial(objTutorial, "go_to_academy"));
		contextTutorialSteps.Add(ContextTutorials.ACADEMY,  GetTutorial(objTutorial, "academy"));		
		contextTutorialSteps.Add(ContextTutorials.HANGAR_3,  GetTutorial(objTutorial, "hangar_3"));
		contextTutorialSteps.Add(ContextTutorials.FORGE_3,  GetTutorial(objTutorial, "forge_3"));
		contextTutorialSteps.Add(ContextTutorials.HANGAR_PRE_BATTLE_01,  GetTutorial(objTutorial, "hangar_pre_battle_01"));

		tutorialConsts = objTutorial[ "const" ].AsObject;
		// When the tutorial constants have no typing_time_between_chars entry, the typing delay
		// defaults to 0.05.
		TutorialManager.TypingDelayBetweenChars = tutorialConsts.ContainsKey("typing_time_between_chars") ? tutorialConsts["typing_time_between_chars"].AsFloat : 0.05f ;
	}
	
	/// <summary>
	/// Turns one tutorial section into a map from integer step key to step data. Each step keeps
	/// its step_type name and its raw params object.
	/// </summary>
	ObmelorDictionary<int, TutorialStepData> GetTutorial(JSONClass json, string tutorialId){
	

		ObmelorDictionary<int, TutorialStepData> toReturn = new ObmelorDictionary<int, TutorialStepData>();
		foreach (KeyValuePair<string, SimpleJSON.JSONNode> keyValue in json[tutorialId].AsObject)
		{
			TutorialStepData tutorialData = new TutorialStepData();
			tutorialData.name = keyValue.Value["step_type"].Value;
			tutorialData.values = keyValue.Value["params"].AsObject;
			toReturn.Add(int.Parse (keyValue.Key), tutorialData);
		}
	
		return toReturn;
	}
	
	/// <summary>
	/// Reads store.json. Entries under android go into storeGeneralData with integer keys and into
	/// storeIds with their original string keys. Packages go into storePackages. The parsed store
	/// object is then passed to LoadOffers, which needs both store.json and offers.json.
	/// </summary>
	void LoadStoreElements()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "store" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objStore = JSON.Parse( json ).AsObject;
		
		JSONClass generalDataNodes = objStore["android"].AsObject;
		
		storeGeneralData = new ObmelorDictionary<int, JSONClass>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in generalDataNodes)
		{
			storeGeneralData[int.Parse(keyValue.Key)] = keyValue.Value.AsObject;
		}
		
		
		storeIds = new ObmelorDictionary<string, JSONClass>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in generalDataNodes)
		{
			storeIds.Add(keyValue.Key, keyValue.Value.AsObject);
		}
		
		
		
		JSONClass packagesNode = objStore["packages"].AsObject;
		
		storePackages = new ObmelorDictionary<int, StoreElementData>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in packagesNode)
		{
			StoreElementData element = new StoreElementData(keyValue.Key, keyValue.Value.AsObject);
			storePackages[int.Parse(keyValue.Key)] = element;
		}
		
		LoadOffers(objStore);
	}
	
	/// <summary>
	/// Rebuilds the offers table. The storeData argument supplies the player_levelup and
	/// dollars_spent groups, and offers.json supplies the titan groups and offersConst.
	/// </summary>
	void LoadOffers(JSONClass storeData)
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "offers" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objOffers = JSON.Parse( json ).AsObject;
		
		offers = new ObmelorDictionary<OfferTypes, ObmelorDictionary<string, JSONClass>>();
		offers[ OfferTypes.PLAYER_LEVEL_UP ] = new ObmelorDictionary<string, JSONClass>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in storeData[ "player_levelup" ].AsObject)
		{
			offers[ OfferTypes.PLAYER_LEVEL_UP ].Add(keyValue.Key, keyValue.Value.AsObject);
		}		
		
		offers[ OfferTypes.DOLLARS_SPENT ] = new ObmelorDictionary<string, JSONClass>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in storeData[ "dollars_spent" ].AsObject)
		{
			offers[ OfferTypes.DOLLARS_SPENT ].Add(keyValue.Key, keyValue.Value.AsObject);
		}
		
		offers[ OfferTypes.LAST_PART ] = new ObmelorDictionary<string, JSONClass>();
		foreach (KeyValuePair<string, JSONNode> keyValue in objOffers[ "titan_last_part" ].AsObject)
		{
			offers[ OfferTypes.LAST_PART ].Add(keyValue.Key, keyValue.Value.AsObject);
		}

		offers[ OfferTypes.TITAN_COMPLETED ] = new ObmelorDictionary<string, JSONClass>();
		foreach (KeyValuePair<string, JSONNode> keyValue in objOffers[ "titan_completed" ].AsObject)
		{
			offers[ OfferTypes.TITAN_COMPLETED ].Add(keyValue.Key, keyValue.Value.AsObject);
		}

		offers[ OfferTypes.TITAN_CLAIM ] = new ObmelorDictionary<string, JSONClass>();
		foreach (KeyValuePair<string, JSONNode> keyValue in objOffers[ "titan_claim" ].AsObject)
		{
			offers[ OfferTypes.TITAN_CLAIM ].Add(keyValue.Key, keyValue.Value.AsObject);
		}

		offersConst = objOffers[ "const" ].AsObject;




	}
	
	/// <summary>
	/// NewAutoBattleData parses the whole autobattle.json object. GetRollData later reads its
	/// rollData list.
	/// </summary>
	void LoadAutoBattleData()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "autobattle" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objAutoBattle = JSON.Parse( json ).AsObject;
		
		newAutoBattleData = new NewAutoBattleData(objAutoBattle);
	}
	
	/// <summary>
	/// Public entry point for a server response, separate from the file loaders. It reads the
	/// extractor_t and extractor_u building states under data.player_state.buildings and stores
	/// {level, start} for each. For example, level 3 with start 1000 gives
	/// extractorsBuildingsBackEndResponseData["t"] = {3, 1000}.
	/// </summary>
	public void LoadExtractorsResponseData(JSONClass obj)
	{
		JSONClass extractorTNode = obj["data"].AsObject["player_state"].AsObject["buildings"].AsObject["extractor_t"].AsObject;
		JSONClass extractorUNode = obj["data"].AsObject["player_state"].AsObject["buildings"].AsObject["extractor_u"].AsObject;
		
		int TLastCollectTimestamp = extractorTNode["start"].AsInt;
		int ULastCollectTimestamp = extractorUNode["start"].AsInt;
		
		int TLevel = extractorTNode["level"].AsInt;
		int ULevel = extractorUNode["level"].AsInt;
		
		extractorsBuildingsBackEndResponseData = new ObmelorDictionary<string, int[]>();
		int[] TData = new int[] {TLevel, TLastCollectTimestamp};
		int[] UData = new int[] {ULevel, ULastCollectTimestamp};
		extractorsBuildingsBackEndResponseData.Add("t", TData);
		extractorsBuildingsBackEndResponseData.Add("u", UData);		
	}
	
	void LoadTexts(){
	

		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "texts" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass textsObject = JSON.Parse( json ).AsObject;

		// Passes the whole parsed texts file to LocalizationManager.
		LocalizationManager.Instance.Init( textsObject );

	}
		
	
	/// <summary>
	/// Comparison for sorting pairs by ascending key. Values are ignored, so pairs with equal keys
	/// compare as equal.
	/// </summary>
	public static int CompareIntKeys( KeyValuePair<int,int> a, KeyValuePair<int, int> b ) {
		return a.Key.CompareTo( b.Key );
	}
	
	/// <summary>
	/// Creates a fresh BuildingData for each of the nine building types that GetBuildingByType can
	/// return. Any earlier objects are replaced.
	/// </summary>
	void LoadBuildings()
	{
		_hangar = new BuildingData ( BuildingType.HANGAR );
		_defense = new BuildingData( BuildingType.DEFENSE );
		_extractorTitianum = new BuildingData( BuildingType.EXTRACTOR_T );
		_extractorUranium = new BuildingData( BuildingType.EXTRACTOR_U );
		_academy = new BuildingData( BuildingType.ACADEMY );
		_mainBase = new BuildingData( BuildingType.MAIN_BASE );
		_alliances = new BuildingData( BuildingType.ALLIANCE );
		_forge = new BuildingData( BuildingType.FORGE );
		_market = new BuildingData( BuildingType.MARKET );
	}
	
	/// <summary>
	/// Rarity chances per key, scaled by 10000. The inner keys are the lower-cased TitanSubCategory
	/// names, which line up with the JSON field names, so "rare": 0.05 is stored as rare = 500.
	/// </summary>
	void ParseRarityChances(JSONClass obj)
	{
		rarityChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj) 
		{
			JSONClass jsonClass = keyValue.Value.AsObject;
			ObmelorDictionary<string, int> auxDict = new ObmelorDictionary<string, int>();
			
			auxDict[TitanSubCategory.POOR.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["poor"].AsFloat*10000.0f); 
			auxDict[TitanSubCategory.COMMON.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["common"].AsFloat*10000.0f); 
			auxDict[TitanSubCategory.UNCOMMON.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["uncommon"].AsFloat*10000.0f); 
			auxDict[TitanSubCategory.RARE.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["rare"].AsFloat*10000.0f); 
			auxDict[TitanSubCategory.EPIC.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["epic"].AsFloat*10000.0f); 
			auxDict[TitanSubCategory.LEGENDARY.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["legendary"].AsFloat*10000.0f);
			
			
			rarityChances[int.Parse(keyValue.Key)] = auxDict;
		}
		
	}
	
	/// <summary>
	/// Forge result chances keyed by lower-cased ForgeResult names. The JSON fields read are piece,
	/// artifact, pilot_card and nothing, each scaled by 10000.
	/// </summary>
	void ParseForgeResultChances(JSONClass obj)
	{
		forgeResultChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj) 
		{
			JSONClass jsonClass = keyValue.Value.AsObject;
			ObmelorDictionary<string, int> auxDict = new ObmelorDictionary<string, int>();
			
			auxDict[ForgeResult.PIECE.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["piece"].AsFloat*10000.0f); 
			auxDict[ForgeResult.ARTIFACT.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["artifact"].AsFloat*10000.0f); 
			auxDict[ForgeResult.PILOT_CARD.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["pilot_card"].AsFloat*10000.0f);
			auxDict[ForgeResult.NOTHING.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["nothing"].AsFloat*10000.0f); 
			
			forgeResultChances[int.Parse(keyValue.Key)] = auxDict;
		}
		
	}
	
	void ParseArtifactChances(JSONClass obj)
	{
		artifactChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj) 
		{
			JSONClass jsonClass = keyValue.Value.AsObject;
			ObmelorDictionary<string, int> auxDict = new ObmelorDictionary<string, int>();
			
			auxDict[ArtifactRarity.POOR.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["poor"].AsFloat*10000.0f); 
			auxDict[ArtifactRarity.COMMON.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["common"].AsFloat*10000.0f); 
			auxDict[ArtifactRarity.UNCOMMON.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["uncommon"].AsFloat*10000.0f); 
			auxDict[ArtifactRarity.RARE.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["rare"].AsFloat*10000.0f); 
			auxDict[ArtifactRarity.EPIC.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["epic"].AsFloat*10000.0f); 
			auxDict[ArtifactRarity.LEGENDARY.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["legendary"].AsFloat*10000.0f);
			
			
			artifactChances[int.Parse(keyValue.Key)] = auxDict;
		}
		
	}
	
	/// <summary>
	/// Copies the roll reference integers per key as they are, without scaling.
	/// </summary>
	void ParseChancesReferences(JSONClass obj)
	{
		chancesReferences = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj) 
		{
			JSONClass jsonClass = keyValue.Value.AsObject;
			ObmelorDictionary<string, int> auxDict = new ObmelorDictionary<string, int>();
			
			//types, collections, part, rarity, artifacts, pilot_cards
			auxDict["types"] = jsonClass["types"].AsInt; 
			auxDict["collections"] = jsonClass["collections"].AsInt; 
			auxDict["part"] = jsonClass["part"].AsInt; 
			auxDict["rarity"] = jsonClass["rarity"].AsInt; 
			auxDict["artifacts"] = jsonClass["artifacts"].AsInt; 
			auxDict["pilot_cards"] = jsonClass["pilot_cards"].AsInt; 
			
			 
			
			chancesReferences[int.Parse(keyValue.Key)] = auxDict;
		}
		
	}

	/// <summary>
	/// Turns the collection table inside out. The outer JSON key is a collection id, and each inner
	/// forge_&lt;n&gt; field holds that collection's chance at forge level n. The result is indexed
	/// first by n, then by collection id. For example, collections {"7": {"forge_2": 0.1}} gives
	/// collectionChances[2]["7"] = 1000. Fields that start with forge_ but have a non-numeric
	/// suffix are skipped.
	/// </summary>
	void ParseCollectionChances(JSONClass obj)
	{	
			
		collectionChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj) 
		{
			foreach( KeyValuePair<string,JSONNode> innerKeyValue in keyValue.Value.AsObject)
			{
				if(innerKeyValue.Key.StartsWith("forge_")){
					string[] tmp = innerKeyValue.Key.Split('_');
					int forge = 1;
					
					if(! int.TryParse(tmp[1],out forge)){
						continue;
					}
					
					if(! collectionChances.ContainsKey(forge)){
						collectionChances[forge] = new ObmelorDictionary<string, int>();
					}
					collectionChances[forge][keyValue.Key] = Mathf.RoundToInt(
						keyValue.Value.AsObject["forge_"+forge].AsFloat*10000.0f);
				}
			}
			
		}
		
	}
	
	/// <summary>
	/// Part type chances use the JSON field "arms" for the ARM entry, while the BODY and LEGS
	/// entries match their field names.
	/// </summary>
	void ParsePartChances(JSONClass obj)
	{	
			
		titanPartTypeChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj) 
		{
			JSONClass jsonClass = keyValue.Value.AsObject;
			ObmelorDictionary<string, int> auxDict = new ObmelorDictionary<string, int>();
			
			auxDict[TitanPartType.ARM.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["arms"].AsFloat*10000.0f); 
			auxDict[TitanPartType.BODY.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["body"].AsFloat*10000.0f);
			auxDict[TitanPartType.LEGS.ToString().ToLower()] = Mathf.RoundToInt(
				jsonClass["legs"].AsFloat*10000.0f);
			
			titanPartTypeChances[int.Parse(keyValue.Key)] = auxDict;
		}
		
	}

	/// <summary>
	/// Pilot card chances keep whatever inner keys the JSON has, each scaled by 10000 and rounded.
	/// </summary>
	void ParsePilotsChances(JSONClass obj)
	{	
		
		cardChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach( KeyValuePair<string,JSONNode> keyValue in obj)
		{
			JSONClass jsonClass = keyValue.Value.AsObject;
			ObmelorDictionary<string, int> auxDict = new ObmelorDictionary<string, int>();
			foreach( KeyValuePair<string,JSONNode> innerKeyValue in jsonClass)
			{			
				auxDict[innerKeyValue.Key] = Mathf.RoundToInt(innerKeyValue.Value.AsFloat*10000.0f); 
			}
			cardChances[int.Parse(keyValue.Key)] = auxDict;
		}
		
	}
	
	
	
	/// <summary>
	/// Parses forge.json. It builds the forge packages, runs each chance parser on its section,
	/// reads the per-class piece stats, and builds partInfo. Optional package fields (parent,
	/// overriden_map_titan_display, start, duration) fall back to -1 when absent.
	/// </summary>
	void LoadChances(){
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "forge" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objForge = JSON.Parse( json ).AsObject;
		JSONClass objPackages = objForge["packages"].AsObject;
				
		forgeBoxes = new ObmelorDictionary<int, ForgeBoxData>();
		foreach( KeyValuePair<string,JSONNode> keyValue in objPackages )
		{
			ForgeBoxData box = new ForgeBoxData();
			box.c = keyValue.Value["c"].AsInt;
			box.t = keyValue.Value["t"].AsInt;
			box.u = keyValue.Value["u"].AsInt;
			box.parent = keyValue.Value.AsObject.ContainsKey("parent") ? keyValue.Value["parent"].AsInt : -1;
			box.rolls = new List<KeyValuePair<int,int>>();
			box.id = int.Parse( keyValue.Key );
			box.background = keyValue.Value["background"].AsInt;
			box.overridenMapTitanDisplay = keyValue.Value.AsObject.ContainsKey("overriden_map_titan_display") ? keyValue.Value["overriden_map_titan_display"].AsInt : -1;
			box.image = keyValue.Value["image"].AsInt;

			// Roll keys are parsed as integers and sorted with SortRolls, so the list order does
			// not depend on JSON key order. For example, rolls {"3": 10, "1": 5} become [(1, 5),
			// (3, 10)].
			foreach (KeyValuePair<string, JSONNode> kvp in keyValue.Value["rolls"].AsObject)
			{
				box.rolls.Add( new KeyValuePair<int, int>( int.Parse( kvp.Key ), kvp.Value.AsInt ) );
			}
			box.rolls.Sort( SortRolls );
			
			box.forgeCost = new ForgeCost( keyValue.Value.AsObject );
			box.piecesMaxReward = keyValue.Value["rewards"].AsObject["pieces"].AsArray;
			box.artifactsMaxReward = keyValue.Value["rewards"].AsObject["artifacts"].AsArray;
			box.pilotsMaxReward = keyValue.Value["rewards"].AsObject["pilots"].AsArray;
			box.type = ( ForgeType ) keyValue.Value["type"].AsInt;
			box.start = keyValue.Value.AsObject.ContainsKey("start") ? keyValue.Value["start"].AsInt : -1;
			box.order = keyValue.Value["order"].AsInt;
			box.duration = keyValue.Value.AsObject.ContainsKey("duration") ? keyValue.Value["duration"].AsInt : -1;
			box.group = keyValue.Value["group"].AsInt;
			forgeBoxes.Add( box.id, box );
		}
		
		JSONClass objCollections = objForge["collections"].AsObject;
		ParseCollectionChances(objCollections);
		JSONClass objParts = objForge["part"].AsObject;
		ParsePartChances(objParts);
		JSONClass objTypes = objForge["types"].AsObject;
		ParseForgeResultChances(objTypes);
		JSONClass objRarity = objForge["rarity"].AsObject;
		ParseRarityChances(objRarity);
		JSONClass objRolls = objForge["rolls"].AsObject;
		ParseChancesReferences(objRolls);
		pieceStats = new ObmelorDictionary<TitanClass, ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>>();
		
		// RANGED
		JSONClass rangedNode = objForge["ranged"].AsObject;		
		ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> coefQualityDictRanged = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
		foreach (KeyValuePair<string,JSONNode> keyValue in rangedNode)
		{			
			ObmelorDictionary<TitanPartModification, uint> quality = new ObmelorDictionary<TitanPartModification, uint>();
			quality[TitanPartModification.X] = keyValue.Value.AsObject["x"].AsUInt;
			quality[TitanPartModification.Y] = keyValue.Value.AsObject["y"].AsUInt;
			quality[TitanPartModification.Z] = keyValue.Value.AsObject["z"].AsUInt;
			
			coefQualityDictRanged[keyValue.Key] = quality;
			
		}
		pieceStats[TitanClass.RANGED] = coefQualityDictRanged;
		
		// TANK
		rangedNode = objForge["tank"].AsObject;		
		ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> coefQualityDictTank = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
		foreach (KeyValuePair<string,JSONNode> keyValue in rangedNode)
		{			
			ObmelorDictionary<TitanPartModification, uint> quality = new ObmelorDictionary<TitanPartModification, uint>();
			quality[TitanPartModification.X] = keyValue.Value.AsObject["x"].AsUInt;
			quality[TitanPartModification.Y] = keyValue.Value.AsObject["y"].AsUInt;
			quality[TitanPartModification.Z] = keyValue.Value.AsObject["z"].AsUInt;
			
			coefQualityDictTank[keyValue.Key] = quality;
			
		}
		pieceStats[TitanClass.TANK] = coefQualityDictTank;		
		
		// SUPPORT
		rangedNode = objForge["support"].AsObject;		
		ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> coefQualityDictSupport = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
		foreach (KeyValuePair<string,JSONNode> keyValue in rangedNode)
		{			
			ObmelorDictionary<TitanPartModification, uint> quality = new ObmelorDictionary<TitanPartModification, uint>();
			quality[TitanPartModification.X] = keyValue.Value.AsObject["x"].AsUInt;
			quality[TitanPartModification.Y] = keyValue.Value.AsObject["y"].AsUInt;
			quality[TitanPartModification.Z] = keyValue.Value.AsObject["z"].AsUInt;
			
			coefQualityDictSupport[keyValue.Key] = quality;
			
		}
		pieceStats[TitanClass.SUPPORT] = coefQualityDictSupport;

		// HEALER
		rangedNode = objForge["healer"].AsObject;		
		ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> coefQualityDictHealer = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
		foreach (KeyValuePair<string,JSONNode> keyValue in rangedNode)
		{			
			ObmelorDictionary<TitanPartModification, uint> quality = new ObmelorDictionary<TitanPartModification, uint>();
			quality[TitanPartModification.X] = keyValue.Value.AsObject["x"].AsUInt;
			quality[TitanPartModification.Y] = keyValue.Value.AsObject["y"].AsUInt;
			quality[TitanPartModification.Z] = keyValue.Value.AsObject["z"].AsUInt;
			
			coefQualityDictHealer[keyValue.Key] = quality;
			
		}
		pieceStats[TitanClass.HEALER] = coefQualityDictHealer;
		
		JSONClass objArtifacts = objForge["artifacts"].AsObject;
		ParseArtifactChances(objArtifacts);
		JSONClass objPilots = objForge["pilot_cards"].AsObject;
		ParsePilotsChances(objPilots);
		
		
		
		// partInfo gets one TitanPart for each class, each part name of that class, each category
		// and each modification. Each id is "<part>_<cat>_<mod>", so part "a", cat "b" and mod "c"
		// give "a_b_c". Entries are stored under part.Id().
		partInfo = new ObmelorDictionary<string,TitanPart>();
		JSONClass cosntNode = objForge["const"].AsObject;
		
		JSONArray Classes = cosntNode["class"].AsArray;
		JSONArray tank = cosntNode["part_tank"].AsArray;
		JSONArray support = cosntNode["part_support"].AsArray;
		JSONArray ranged = cosntNode["part_ranged"].AsArray;
		JSONArray healer = cosntNode["part_healer"].AsArray;
		JSONArray cat = cosntNode["cat"].AsArray; 
		JSONArray mod = cosntNode["mod"].AsArray;  
		
		foreach (JSONNode t in Classes)
		{
			string tc = (string)t.Value;
			JSONArray parts = null;
			// Each class string must be one of tank, ranged, support or healer. Any other string
			// leaves parts null, and the foreach below then throws.
			if (tc == "tank")
			{
				parts = tank;
			}
			else if (tc == "ranged")
			{
				parts = ranged;	
			}
			else if (tc == "support")
			{
				parts = support;
			}
			else if (tc == "healer")
			{
				parts = healer;
			}
			foreach (JSONNode p in parts)
			{
				string tp = (string)p.Value;
				foreach (JSONNode c in cat)
				{
					string tcat = (string)c.Value;
					foreach (JSONNode m in mod)
					{
						string tmod = (string)m.Value;
						string tid = string.Format("{0}_{1}_{2}", tp, tcat, tmod);
						TitanPart part = new TitanPart(tc, tid);
						partInfo[part.Id()] = part;
					}					
				}
			}		
		}
	}
	
	/// <summary>
	/// Orders pairs by ascending key for the forge rolls list. Values are not compared.
	/// </summary>
	int SortRolls( KeyValuePair<int,int> a, KeyValuePair<int,int> b )
	{
		if ( a.Key < b.Key )
			return -1;
		else if ( a.Key > b.Key )
			return 1;
		return 0;
	}
	
	/// <summary>
	/// Reads the assembler sections of hangar.json: the power caps per level, the base stats for
	/// each of the four classes, the named power modifiers, the collection costs, the category
	/// multipliers and the rarity constants. It is called only from LoadHangarBuildingData, which
	/// passes the whole hangar object.
	/// </summary>
	void LoadAssemblerData( JSONClass objAssembler ) {
		
		//Limit values
		JSONClass limNode = objAssembler["level"].AsObject;		
		 assemblerLimits = new ObmelorDictionary<int, int>();
		foreach (KeyValuePair<string,JSONNode> keyValue in limNode)
		{
			assemblerLimits[int.Parse( keyValue.Key )] = keyValue.Value.AsObject["power_max"].AsInt;
		}
		
		//Base Power Values
		JSONClass baseNode = objAssembler["base"].AsObject;
		
		statsByClass = new ObmelorDictionary<TitanClass, StatsByClass>();
		
		StatsByClass stat = new StatsByClass(baseNode["tank"].AsObject);
		statsByClass.Add(TitanClass.TANK, stat);
		stat = new StatsByClass(baseNode["ranged"].AsObject);
		statsByClass.Add(TitanClass.RANGED, stat);
		stat = new StatsByClass(baseNode["support"].AsObject);
		statsByClass.Add(TitanClass.SUPPORT, stat);
		stat = new StatsByClass(baseNode["healer"].AsObject);
		statsByClass.Add(TitanClass.HEALER, stat);
		
		//Power modifiers		
		assemblerPowerModifiers = new ObmelorDictionary<string, float>();
		JSONClass powerNode = objAssembler["modifiers"].AsObject;
		foreach (KeyValuePair<string,JSONNode> keyValue in powerNode)
		{
			assemblerPowerModifiers.Add(keyValue.Key, keyValue.Value.AsFloat);
		} 
		
		//Cost		
		assemblerCosts = new List<int[]>();
		JSONClass costNode = objAssembler["cost_collect"].AsObject;
		foreach (KeyValuePair<string,JSONNode> keyValue in costNode)
		{
			int[] cost = new int[] {int.Parse(keyValue.Key), keyValue.Value.AsObject["t"].AsInt, keyValue.Value.AsObject["u"].AsInt, keyValue.Value.AsObject["time"].AsInt};
			assemblerCosts.Add(cost);
		}
		
		//Multipliers
		
		//Titan Category
		JSONClass powerCatNode = objAssembler["power_cat_mod"].AsObject;		
		// Both dictionaries are recreated before the nine FillPowerByCategory calls, because those
		// calls add entries and System.Collections.Generic.Dictionary.Add throws on a repeated
		// key.
		titanCategoryMultiplier = new Dictionary<TitanCategory, Dictionary<TitanPartModification, float>>();
		titanCategoryConst = new Dictionary<TitanCategory, Dictionary<TitanPartModification, uint>>();
		FillPowerByCategory(powerCatNode, TitanCategory.BASIC, TitanPartModification.X, "basic_x");
		FillPowerByCategory(powerCatNode, TitanCategory.BASIC, TitanPartModification.Y, "basic_y");
		FillPowerByCategory(powerCatNode, TitanCategory.BASIC, TitanPartModification.Z, "basic_z");
		FillPowerByCategory(powerCatNode, TitanCategory.PRO, TitanPartModification.X, "pro_x");
		FillPowerByCategory(powerCatNode, TitanCategory.PRO, TitanPartModification.Y, "pro_y");
		FillPowerByCategory(powerCatNode, TitanCategory.PRO, TitanPartModification.Z, "pro_z");
		FillPowerByCategory(powerCatNode, TitanCategory.ELITE, TitanPartModification.X, "elite_x");
		FillPowerByCategory(powerCatNode, TitanCategory.ELITE, TitanPartModification.Y, "elite_y");
		FillPowerByCategory(powerCatNode, TitanCategory.ELITE, TitanPartModification.Z, "elite_z");
		
		//Part rarity
		JSONClass powerRarityNode = objAssembler["power_rarity"].AsObject;		
		titanPartsRarityConst = new Dictionary<TitanSubCategory, uint>();
		titanPartsRarityConst.Add(TitanSubCategory.POOR, powerRarityNode["poor"].AsUInt);
		titanPartsRarityConst.Add(TitanSubCategory.COMMON, powerRarityNode["common"].AsUInt);
		titanPartsRarityConst.Add(TitanSubCategory.UNCOMMON, powerRarityNode["uncommon"].AsUInt);
		titanPartsRarityConst.Add(TitanSubCategory.RARE, powerRarityNode["rare"].AsUInt);
		titanPartsRarityConst.Add(TitanSubCategory.EPIC, powerRarityNode["epic"].AsUInt);
		titanPartsRarityConst.Add(TitanSubCategory.LEGENDARY, powerRarityNode["legendary"].AsUInt);		
	}
	
	/// <summary>
	/// Reads one &lt;category&gt;_&lt;axis&gt; entry. Its mod integer is scaled by 0.001, so 1500
	/// becomes 1.5, and its const is kept as an unsigned integer. The inner dictionary for a
	/// category is created on first use. Calling this twice for the same category and modification
	/// throws.
	/// </summary>
	void FillPowerByCategory(JSONClass categoryPower, TitanCategory category, TitanPartModification mod, string categoryStr)
	{
		JSONClass categoryNode = categoryPower[categoryStr].AsObject;		
		if (!titanCategoryMultiplier.ContainsKey(category))
		{	
			titanCategoryMultiplier.Add(category, new Dictionary<TitanPartModification, float>());
		}
		titanCategoryMultiplier[category].Add(mod, (float)categoryNode["mod"].AsInt * 0.001f);
		if (!titanCategoryConst.ContainsKey(category))
		{	
			titanCategoryConst.Add(category, new Dictionary<TitanPartModification, uint>());
		}
		titanCategoryConst[category].Add(mod, categoryNode["const"].AsUInt);
	}
	
	/// <summary>
	/// Parses hangar.json. It fills the team slot limit per hangar level and the repair cost per
	/// key, then hands the same object to LoadAssemblerData.
	/// </summary>
	public void LoadHangarBuildingData(){
		
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "hangar" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objHangar = JSON.Parse( json ).AsObject;
		
		JSONClass objController = objHangar[ "level" ].AsObject;
		 
		hangarTeamLimits = new ObmelorDictionary<int, int>();
		foreach (KeyValuePair<string,JSONNode> keyValue in objController)
		{
			int teamLimit = keyValue.Value[ "slots" ].AsInt;
			hangarTeamLimits[int.Parse (keyValue.Key)] = teamLimit;
		}
		

		
		//HANGAR CONST
		repairCost = new ObmelorDictionary<int, RepairCost>();
		JSONClass consts = objHangar["cost_repair"].AsObject;
		foreach(KeyValuePair<string, JSONNode> keyValue in consts)
		{
			// The RepairCost constructor takes t_min, t_max, u_min, u_max and time, in that order.
			RepairCost data = new RepairCost(keyValue.Value.AsObject["t_min"].AsInt, keyValue.Value.AsObject["t_max"].AsInt,keyValue.Value.AsObject["u_min"].AsInt,keyValue.Value.AsObject["u_max"].AsInt, keyValue.Value.AsObject["time"].AsInt);
			repairCost.Add(int.Parse(keyValue.Key), data);
		}
		
		LoadAssemblerData( objHangar );
		
				
	}
	
	/// <summary>
	/// Reads the production, max and min values for the titanium ("t") and uranium ("u") extractors
	/// from extractors.json.
	/// </summary>
	public void LoadExtractorsBuildingData()
	{
		StreamReader sr = new StreamReader( Application.persistentDataPath + "/extractors.json" );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objExtractor = JSON.Parse( json ).AsObject["extractors"].AsObject;
		
		JSONClass TObj = objExtractor [ "t" ].AsObject;
		JSONClass UObj = objExtractor [ "u" ].AsObject;
		
		TitaniumExtraction = new ExtractorBuildingData();
		TitaniumExtraction.production = TObj[ "production" ].AsInt;
		TitaniumExtraction.max = TObj[ "max" ].AsInt ;
		TitaniumExtraction.min = TObj[ "min" ].AsInt;
		
		UraniumExtraction = new ExtractorBuildingData();
		UraniumExtraction.production = UObj[ "production" ].AsInt;
		UraniumExtraction.max = UObj[ "max" ].AsInt ;
		UraniumExtraction.min = UObj[ "min" ].AsInt;
	}
	
	void LoadPVEEvents()
	{
		// Unlike the other loaders, this parses before closing the reader. The result is the same.
		StreamReader sr = new StreamReader( Application.persistentDataPath + "/pve_events.json" );
		JSONClass objPVE = JSON.Parse( sr.ReadToEnd() ).AsObject;
		sr.Close();
		
		pveEventsManager = new PVEEventsManager(objPVE);
	}
	
	/// <summary>
	/// Builds the three map reward tables from pve.json. map_new_rewards goes under FIRST_TIME,
	/// map_completed_rewards under FOR_100_PERCENT and map_replay_rewards under ANY_OTHER. Each is
	/// keyed by the integer map key.
	/// </summary>
	void LoadMapRewards(JSONClass objDefenses)
	{
		JSONClass firstTimeRewardsNode = objDefenses["map_new_rewards"].AsObject;
		JSONClass forEliteRewardsNode = objDefenses["map_completed_rewards"].AsObject;
		JSONClass anyOtherRewardsNode = objDefenses["map_replay_rewards"].AsObject;
		
		mapRewardsData = new ObmelorDictionary<MapRewardsType, ObmelorDictionary<int, MapRewards>>();
		
		ObmelorDictionary<int,MapRewards> firstTimeRewards = new ObmelorDictionary<int,MapRewards>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in firstTimeRewardsNode)
		{
			MapRewards data = new MapRewards(keyValue.Value.AsObject);
			
			firstTimeRewards.Add(int.Parse (keyValue.Key), data);
		}
		
		mapRewardsData.Add(MapRewardsType.FIRST_TIME, firstTimeRewards);	
		
		ObmelorDictionary<int,MapRewards> forEliteRewards = new ObmelorDictionary<int,MapRewards>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in forEliteRewardsNode)
		{
			MapRewards data = new MapRewards(keyValue.Value.AsObject);
			
			forEliteRewards.Add(int.Parse (keyValue.Key), data);
		}
		
		mapRewardsData.Add(MapRewardsType.FOR_100_PERCENT, forEliteRewards);
		
		ObmelorDictionary<int,MapRewards> anyOtherRewards = new ObmelorDictionary<int,MapRewards>();
		
		foreach (KeyValuePair<string, JSONNode> keyValue in anyOtherRewardsNode)
		{
			MapRewards data = new MapRewards(keyValue.Value.AsObject);
			
			anyOtherRewards.Add(int.Parse (keyValue.Key), data);
		}
		
		mapRewardsData.Add(MapRewardsType.ANY_OTHER, anyOtherRewards);
	}
	
	/// <summary>
	/// The main pve.json loader. It fills the map rewards, defending titans, bosses, autobattle
	/// constants, replay multipliers, defense descriptions and stats, the per-mode level data,
	/// sector ambience and the unlock table. The maps and maps_elite sections are read several
	/// times for different tables.
	/// </summary>
	public void LoadDefenseBuildingDataNewOrder()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "pve" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objDefenses = JSON.Parse( json ).AsObject;
		
		LoadMapRewards(objDefenses);
		
		JSONClass defensesNode = objDefenses["defenses"].AsObject;
		JSONClass constsNode = objDefenses["const"].AsObject;
		
		JSONClass titansDefendingData = objDefenses["titans"].AsObject;
		
		titansDefending = new ObmelorDictionary<int, JSONClass>();
		
		foreach( KeyValuePair<string,JSONNode> keyValue in titansDefendingData ) {
			titansDefending.Add(int.Parse(keyValue.Key), keyValue.Value.AsObject);
		}
		
		
		JSONClass bossesNode = objDefenses["bosses"].AsObject;
		
		bossesData = new ObmelorDictionary<int, JSONClass>();
		
		foreach( KeyValuePair<string,JSONNode> keyValue in bossesNode ) {
			bossesData.Add(int.Parse(keyValue.Key), keyValue.Value.AsObject);
		}
		
		
		
		autoBattleData = new AutoBattleData();
		autoBattleData.maxPoints = constsNode[ "autobattle_max" ].AsInt;
		autoBattleData.timeToNextPoint = constsNode[ "time2autobattle" ].AsInt;
		autoBattleData.refillCost = constsNode[ "autobattle2c" ].AsInt;
		autoBattleData.autoBattleMaxArtifacts = constsNode[ "artifacts_max" ].AsInt;
		chancesToGetForgeReplayReward = constsNode[ "replay_forge_packages_chance" ].AsFloat;
		
		CompletedColoniesResourcesMultiplier = constsNode["second_battle"].AsFloat;
		CompletedColoniesPlayerXPMultiplier = constsNode["second_battle_player_xp"].AsFloat;
		
		defensesDescritpionData = new ObmelorDictionary<string, DefensesDescriptionClass>();
		foreach(KeyValuePair<string, JSONNode> keyValue in defensesNode.AsObject) 
		{
			// Text ids come from the defense key. For example, "laser" gives the name id
			// "tid_defense_name_laser" and the description id "tid_defense_laser_description". The
			// hide flags are kept as integers, and the Turret methods at the end compare them with
			// 0.
			DefensesDescriptionClass aux = new DefensesDescriptionClass();
			aux.technicalName = keyValue.Key;
			aux.name = "tid_defense_name_" + keyValue.Key;
			aux.type = keyValue.Value.AsObject["type_des"].Value;
			aux.description = string.Format("tid_defense_{0}_description", keyValue.Key);
			aux.range = keyValue.Value.AsObject["range_des"].AsInt;
			aux.damage = keyValue.Value.AsObject["damage_des"].AsInt;
			aux.cadency = keyValue.Value.AsObject["cadency_des"].AsInt;
			aux.armor = keyValue.Value.AsObject["armor_des"].AsInt;
			aux.autobattleHide = keyValue.Value.AsObject["autobattle_hide"].AsInt;
			aux.pveHide = keyValue.Value.AsObject["pve_hide"].AsInt;
			defensesDescritpionData.Add(keyValue.Key, aux);
		}

		
		
		JSONClass mapsNode = objDefenses[ "maps" ].AsObject;
		JSONClass mapsEliteNode = objDefenses[ "maps_elite" ].AsObject;
		
		List<JSONClass> mapsList = new List<JSONClass>();
		mapsList.Add(mapsNode);
		mapsList.Add(mapsEliteNode);
		
		levelArtifacts = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, JSONClass>>();
		levelsWithBosses = new List<int>();
		
		// The loop casts index 0 to the mode that gets maps and index 1 to the mode that gets
		// maps_elite. PVEMode's first two values must follow that order for this table to agree
		// with singleMap.
		for (int i = 0; i < 2; ++i)
		{
            JSONClass nodeToRead = mapsList[i];
			
            levelArtifacts[(PVEMode)i] = new ObmelorDictionary<int, JSONClass>();
			
            foreach (KeyValuePair<string, JSONNode> k in nodeToRead)
            {
                    levelArtifacts[(PVEMode)i].Add(int.Parse(k.Key), k.Value.AsObject);
            }
		}
		
		List<string> defensesTmp = new List<string>();		
		foreach (KeyValuePair<string, JSONNode> keyValue in objDefenses["defenses"].AsObject)
		{
			if (!defensesTmp.Contains(keyValue.Key))
			{
				defensesTmp.Add(keyValue.Key);
			}
		}
		
		singleMap = new ObmelorDictionary<PVEMode, JSONClass>();
		singleMap[PVEMode.NORMAL] = objDefenses["maps"].AsObject;
        singleMap[PVEMode.ELITE] = objDefenses["maps_elite"].AsObject;

		defensesStats = new ObmelorDictionary<string, DefenseStats>();
		
		JSONClass defenses;
		
		defenses = objDefenses["defenses"].AsObject;
		
		// Builds one DefenseStats per defense key. Each field is set only when its JSON key is
		// present. A missing shield key gives shield = -1, while other missing keys leave the
		// field at its DefenseStats default.
		foreach (string defense in defenses.Keys)
		{
			DefenseStats stats = new DefenseStats();
			
			foreach( string defenseType in defenses.Keys ) {
				
				JSONClass objDefense = defenses[ defense ].AsObject;
				
				if ( objDefense["armor_min"] != null )
					stats.armor_min = objDefense["armor_min"].AsFloat;
				
				if ( objDefense["armor_max"] != null )
					stats.armor_max = objDefense["armor_max"].AsFloat;
				
				if ( objDefense["armor_last"] != null )
					stats.armor_last = objDefense["armor_last"].AsFloat;
				
				if ( objDefense["range"] != null )
					stats.energyRange = objDefense["range"].AsFloat;
				
				if ( objDefense["cadency"] != null )
					stats.cadency = objDefense["cadency"].AsFloat;
				
				if ( objDefense["dps_min"] != null )
					stats.energyDPS_min = objDefense["dps_min"].AsFloat ;
				
				if ( objDefense["dps_max"] != null )
					stats.energyDPS_max = objDefense["dps_max"].AsFloat;
				
				if ( objDefense["dps_last"] != null )
					stats.energyDPS_last = objDefense["dps_last"].AsFloat;
                                
                if ( objDefense["parabola"] != null )
                    stats.canAttackThroughObstacles = objDefense["parabola"].AsBool;

                // The area value feeds two fields: a flag set when area is above 0, and the area
                // damage itself.
                if ( objDefense["area"] != null )
					stats.canAttackWithAirBomb =  objDefense["area"].AsFloat > 0;
				
				if ( objDefense["area"] != null )
					stats.areaDamageOfAirBomb =  objDefense["area"].AsFloat;
				
				if ( objDefense["shield"] != null )
					stats.shield = objDefense["shield"].AsFloat;
				else
					stats.shield = -1;

				
				
				if ( objDefense["bonus_min"] != null )
					stats.bonus_min = objDefense["bonus_min"].AsFloat;
				
				if ( objDefense["bonus_max"] != null )
					stats.bonus_max = objDefense["bonus_max"].AsFloat;
				
				if ( objDefense["bonus_last"] != null )
					stats.bonus_last = objDefense["bonus_last"].AsFloat;
				if ( objDefense["level_max"] != null )
					stats.max_level = objDefense["level_max"].AsInt;
				
			}
			
			defensesStats.Add(defense, stats);
			
		}
		
		levelGeneratorData = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, LevelGeneratorData>>();
		
		JSONClass normalMap = objDefenses[ "maps" ].AsObject;
		JSONClass eliteMap = objDefenses[ "maps_elite" ].AsObject;
		objSectors = objDefenses[ "sectors" ].AsObject;
		
		minitutorialsLevels = new ObmelorDictionary<int, int>();
		
		List< JSONClass > maps = new List<JSONClass>();
		maps.Add( normalMap );
		maps.Add( eliteMap );
		
		sectorAmbience = new ObmelorDictionary<int, int>();
		
		// Builds LevelGeneratorData for each level of both modes, using the same index-to-mode
		// mapping as the levelArtifacts loop above.
		for (int i = 0; i < 2; ++i)
		{
            JSONClass nodeToRead = maps[i];
			
            levelGeneratorData[(PVEMode)i] = new ObmelorDictionary<int, LevelGeneratorData>();
			
            foreach (KeyValuePair<string, JSONNode> k in nodeToRead)
            {
				if(i == 0 && k.Value["minitut"] != null){ //only for normal levels
					minitutorialsLevels.Add(int.Parse(k.Key), k.Value["minitut"].AsInt);
				}
				 			
				string key = k.Key;
				
				LevelGeneratorData data = new LevelGeneratorData();
				
				data.levelId = int.Parse(key);
				data.levelCustomName = k.Value["custom_name"].Value;
				data.pveMapPosition = new Vector3(k.Value["x"].AsFloat, k.Value["y"].AsFloat, k.Value["z"].AsFloat);
				data.obstaclesType = k.Value["obstacles"].AsInt;
				data.direction = k.Value["direction"].AsUInt; 
				data.destroyAllMode = k.Value["destroy_all_mode"].AsUInt == 1;
				data.sector = k.Value["sector"].AsInt;
				// The sector name and ambience are looked up in the sectors object under the
				// level's sector value as a string. A sector's ambience is recorded only the first
				// time that sector appears.
				data.sectorName = objSectors[ k.Value["sector"].Value ].AsObject[ "name" ].Value;
				data.ambient = k.Value["ambient"].AsInt;
				data.difficulty = k.Value["difficulty"].AsInt;
				
				if ( ! sectorAmbience.ContainsKey( k.Value["sector"].AsInt ) )
					sectorAmbience.Add( k.Value["sector"].AsInt, objSectors[ k.Value["sector"].Value ].AsObject[ "ambient" ].AsInt );

				
				// The card chances are appended to the pilotsCardsChances collection that the
				// LevelGeneratorData instance already holds, not to a new one created here.
				foreach ( KeyValuePair<string, JSONNode> n in k.Value.AsObject[ "reward_cards_chances" ].AsObject )
					data.pilotsCardsChances.Add( n.Key, n.Value.AsFloat );	
				
				data.maxTitans = k.Value.AsObject[ "titan_max" ].AsInt;
				data.doorArmor = k.Value.AsObject[ "door" ].AsInt;
				
				// Missing dps_mult or armor_mult values default to 1.0.
				data.dpsMultiplier = k.Value.AsObject.ContainsKey("dps_mult") ? k.Value.AsObject[ "dps_mult" ].AsFloat : 1.0f;
				data.armorMultiplier = k.Value.AsObject.ContainsKey("armor_mult") ? k.Value.AsObject[ "armor_mult" ].AsFloat : 1.0f;
				
				data.time = k.Value.AsObject[ "time" ].AsFloat;
				data.titaniumReward = k.Value.AsObject[ "reward_t" ].AsInt;
				data.uraniumReward = k.Value.AsObject[ "reward_u" ].AsInt;
				data.pieces = k.Value.AsObject[ "pieces" ].AsInt;
				data.forgeLevel = k.Value.AsObject[ "forge" ].AsInt;
				data.artifactChances = k.Value.AsObject[ "reward_artifact" ].AsObject;
				data.xp = k.Value.AsObject[ "xp" ].AsInt;
				data.playerXp = k.Value.AsObject[ "player_xp" ].AsInt;
				data.autobattleXP = k.Value.AsObject[ "autobattle_xp" ].AsInt;
				data.bossId = k.Value.AsObject[ "boss" ].AsInt;
				if( data.bossId != 0 && ! levelsWithBosses.Contains( data.bossId ) )
					levelsWithBosses.Add( data.levelId );
				
				// The first entry of reward_pieces becomes pieceReward. piecesRewards gets the
				// remaining entries only when there are at least two; otherwise it is null. The
				// filter compares node references, so it drops only the first node itself, not
				// other entries equal to it.
				JSONArray piecesArr = k.Value.AsObject[ "reward_pieces" ].AsArray;
				data.pieceReward = piecesArr.Count > 0 ? piecesArr[0].AsObject : null;
				
				JSONArray auxArr = null;
				
				if(piecesArr != null && piecesArr.Count > 1)
				{
					auxArr = new JSONArray();
					
					foreach(JSONNode pieceReward in piecesArr)
					{
						if(pieceReward.AsObject == data.pieceReward)
						{
							continue;
						}
						
						auxArr.Add(pieceReward);
					}
				}

				data.piecesRewards = auxArr;
				
				// Only the four known class names are kept, in JSON order. Any other name is
				// ignored.
				JSONArray classesArr = k.Value.AsObject[ "classes" ].AsArray;
				data.allowedClasses = new List<TitanClass>();
				foreach( JSONNode n in classesArr )
					if ( n.Value == "tank" ) data.allowedClasses.Add( TitanClass.TANK );
					else if ( n.Value == "ranged" ) data.allowedClasses.Add( TitanClass.RANGED );
					else if ( n.Value == "support" ) data.allowedClasses.Add( TitanClass.SUPPORT );
					else if ( n.Value == "healer" ) data.allowedClasses.Add( TitanClass.HEALER );
				
				data.FeaturePermission = k.Value.AsObject[ "feature" ].AsInt;
				data.SectionPermission = k.Value.AsObject[ "section" ].AsInt;
				data.DefenseLevel = k.Value.AsObject[ "defense" ].AsInt;
				
                levelGeneratorData[(PVEMode)i].Add(int.Parse(key), data);
            }
		}
		
		UnlockDict = new ObmelorDictionary<int, UnlockData>();
		
		// Each unlock entry stores its feature and section strings under the integer key.
		foreach (KeyValuePair<string, JSONNode> k in objDefenses["unlock"].AsObject)
		{
			UnlockDict.Add(int.Parse(k.Key), new UnlockData(k.Value["feature"].Value, k.Value["section"].Value));
		}
	}
	
	/// <summary>
	/// Parses academy.json: the academy levels, pilots, skills, skill point settings, medal level
	/// caps, pilot modifiers and constants. Each pilot's titan id comes from titanTypesPlain, so
	/// LoadCollections must run before this or every id becomes -1.
	/// </summary>
	public void LoadAcademyData(){
	
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "academy" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objAcademy = JSON.Parse( json ).AsObject;
		
		JSONClass objController = objAcademy[ "academy" ].AsObject;
		academyData = new ObmelorDictionary<int, AcademyData>();
		foreach (KeyValuePair<string,JSONNode> keyValue in objController)
		{
			AcademyData data = new AcademyData( keyValue.Value.AsObject["pilot_level_max"].AsInt, keyValue.Value.AsObject["points"].AsInt);
			academyData[int.Parse (keyValue.Key)] = data;
		}
		
		JSONClass objPilots = objAcademy[ "pilots" ].AsObject;
		pilots = new ObmelorDictionary<string,PilotData>();
		
		foreach (KeyValuePair<string,JSONNode> keyValue in objPilots)
		{
			PilotData pilot = new PilotData(keyValue.Key, GetTitanIdForPilotName(keyValue.Key), keyValue.Value.AsObject);
			pilots[keyValue.Key] = pilot;
		}
		
		//Skills
		JSONClass objSkills = objAcademy[ "skills" ].AsObject;
		skills = new ObmelorDictionary<string, SkillsParams>();
		
		foreach (KeyValuePair<string,JSONNode> keyValue in objSkills)
		{
			SkillsParams skill = new SkillsParams(keyValue.Value.AsObject);
			skills[keyValue.Key] = skill;
		}
		
		
		JSONClass skillPointsNode = objAcademy[ "skillpoints" ].AsObject;
		// The SkillPointsData constructor receives point_max as both its first and its last
		// argument.
		skillPointsData = new SkillPointsData(skillPointsNode["point_max"].AsInt, skillPointsNode["time2point"].AsInt, skillPointsNode["point2c"].AsInt, skillPointsNode["point_max"].AsInt );
		
		//MEDALS
		
		JSONClass objMedals = objAcademy[ "medals" ].AsObject;
		maxLevelPerMedal = new ObmelorDictionary<int, int>();
		
		foreach(KeyValuePair<string, JSONNode> m in objMedals)
		{
			maxLevelPerMedal.Add(int.Parse(m.Key), m.Value.AsInt );
		}
		
		pilotModifierData = new PilotModifierData(objAcademy[ "modifiers" ].AsObject);
		
		maxMedals = objAcademy["const"].AsObject["medal_max"].AsInt;
		
		academyConsts = objAcademy ["const"].AsObject;
		
		pilotXPValues = new PilotXPValues(objAcademy [ "const" ].AsObject);
	}
	
	/// <summary>
	/// Linear search of titanTypesPlain that returns the first collection whose pilot name matches
	/// exactly. When none matches, it logs an error and returns null.
	/// </summary>
	public TitanCollectionData GetTitanDataByPilotName( string pName ) {
		for ( int i = 0, total = titanTypesPlain.Count; i < total; ++i )
			if ( titanTypesPlain[ i ].pilotName == pName )
				return titanTypesPlain[ i ];
		Debug.LogError( "There's no titan with the pilot '" + pName + "'!" );
		return null;
	}
	
	/// <summary>
	/// Returns -1 when no collection has this pilot.
	/// </summary>
	int GetTitanIdForPilotName(string pName) {
		TitanCollectionData tmp = GetTitanDataByPilotName( pName );
		if ( tmp == null )
			return -1;
		return tmp.id;
	}
	
	/// <summary>
	/// Both helpers index pilots directly by name and pass the call on to that PilotData.
	/// </summary>
	public List<string> GetSkillsForPilot(string pilot, int level){
		return pilots[pilot].GetSkillsForPilot(pilot, level);
	}
	
	public int GetSkillUnlockLevel(string pilot, string skill){
		return pilots[pilot].GetLevelUnlock(skill);
	}

	/// <summary>
	/// The fuser data is kept as the raw parsed object, with no further parsing here.
	/// </summary>
	void LoadFussionData() {
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "fuser" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		objFuse = JSON.Parse( json ).AsObject;
	}
	
	/// <summary>
	/// Keeps the whole globals section for GetGlobal and reads the T_MAX and U_MAX resource caps
	/// from it.
	/// </summary>
	void LoadGlobals() {
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "globals" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objGlobals = JSON.Parse( json ).AsObject;
		
		globals = objGlobals[ "globals" ].AsObject;
		MaxTitanium = globals[ "T_MAX" ].AsInt;
		MaxUranium = globals[ "U_MAX" ].AsInt;
	}
	
	/// <summary>
	/// Parses pvp.json. It fills the scout point settings, ranking bounds, per-world environment
	/// and start/end data, trophy table, battle level table, forge rewards and the default reward
	/// tables, then calls LoadTournamentRewards.
	/// </summary>
	void LoadPVPData() {
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "pvp" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objPVP = JSON.Parse( json ).AsObject;
		
		JSONClass objGlobal = objPVP[ "globals" ].AsObject;
		scoutsPointData = new ScoutsPointData(objGlobal["scout_max"].AsInt, objGlobal[ "time2scout" ].AsInt, objGlobal[ "scout2c" ].AsInt, objGlobal[ "scout_max" ].AsInt );
		rankingWinMax = objGlobal[ "ranking_win_max" ].AsInt;
		rankingWinMin = objGlobal[ "ranking_win_min" ].AsInt;
		rankingLoseMax = objGlobal[ "ranking_lose_max" ].AsInt;
		rankingLoseMin =  objGlobal[ "ranking_win_min" ].AsInt;
		
		JSONClass objWorlds = objPVP[ "level" ].AsObject;
		pvpEnviro = new ObmelorDictionary<int, int>();
		pvpStartData = new ObmelorDictionary<int, PVPStartData>();
		pvpEndData = new ObmelorDictionary<int, PVPEndData>();
		string multiplierStr = "titan_dmg_mult";
		foreach (KeyValuePair<string,JSONNode> keyValue in objWorlds)
		{
			int id = int.Parse(keyValue.Key);
			JSONClass data = keyValue.Value.AsObject;
			// A world without titan_dmg_mult gets a damage multiplier of 1.
			float dmgMultiplier = data.ContainsKey(multiplierStr) ? data[multiplierStr].AsFloat : 1;
			pvpEnviro[id] = data[ "env" ].AsInt;
			pvpStartData[id] = new PVPStartData(data[ "titan_max" ].AsInt, data[ "time" ].AsInt, data[ "xp" ].AsInt, dmgMultiplier );
			pvpEndData[id] = new PVPEndData(data[ "t_base" ].AsInt, data[ "t" ].AsFloat, data[ "u_base" ].AsInt, data[ "u" ].AsFloat, data[ "artifacts" ].AsInt, data[ "pieces" ].AsInt);
		}

		
		JSONClass objRanking = objPVP[ "ranking" ].AsObject;
		pvpTrophies = new ObmelorDictionary<int, TrophiesData>();
		foreach (KeyValuePair<string, JSONNode> keyValue in objRanking)
		{
			JSONClass data = keyValue.Value.AsObject;
			pvpTrophies[int.Parse(keyValue.Key)] = new TrophiesData(data["win"].AsInt, data["lose"].AsInt);
		}

		
		JSONClass objRewardsBattle = objPVP[ "rewards_battle_level" ].AsObject;
		pvpRewardsBattleLevel = new ObmelorDictionary<int, int>();
		foreach ( KeyValuePair<string,JSONNode> keyValue in objRewardsBattle )
		{			
			pvpRewardsBattleLevel.Add(int.Parse(keyValue.Key), keyValue.Value.AsInt );
		}

		
		JSONClass forgePackages = objPVP[ "rewards_battle" ].AsObject;
		pvpForgeRewards = new ObmelorDictionary<int, ObmelorDictionary<int, List<KeyValuePair<int,int>>>>();
		// For each world, the lists are built by walking the values of pvpRewardsBattleLevel, not
		// its keys. For example, if rewards_battle_level is {"1": 5}, the world's forge_packages_5
		// object is read and stored under battle level 5. pvpRewardsBattleLevel must therefore be
		// filled before this loop.
		foreach (KeyValuePair<string,JSONNode> keyValue in forgePackages)
		{
			int worldId = int.Parse(keyValue.Key);
			ObmelorDictionary<int, List<KeyValuePair<int,int>>> battleList = new ObmelorDictionary<int, List<KeyValuePair<int,int>>>();
			foreach(int battleLevel in pvpRewardsBattleLevel.Values){
				List< KeyValuePair<int, int >> packets = new List<KeyValuePair<int, int>>();
				JSONClass packetNode = keyValue.Value.AsObject["forge_packages_" + battleLevel].AsObject;
				foreach(KeyValuePair<string, JSONNode> p in packetNode){
					packets.Add(new KeyValuePair<int, int>(int.Parse(p.Key),p.Value.AsInt));
				}
				battleList.Add(battleLevel, packets);
			}

			pvpForgeRewards.Add( worldId, battleList );
		}

		
		
		// Rewards Per Ranking
		pvpRewardsAlliances = new ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>>();
			string key = "rewards_alliance";
			ObmelorDictionary<string, JSONClass> typesDict = new ObmelorDictionary<string,JSONClass>();
			foreach (KeyValuePair<string,JSONNode> keyValueMap in objPVP[key].AsObject)
			{
				typesDict[keyValueMap.Key] = keyValueMap.Value.AsObject;
			}
			if (typesDict.Count > 0)
				pvpRewardsAlliances[key] = typesDict;

		pvpRewards = new ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>>();
		key = "rewards_tournament";
		typesDict = new ObmelorDictionary<string,JSONClass>();
		foreach (KeyValuePair<string,JSONNode> keyValueMap in objPVP[key].AsObject)
		{
			typesDict[keyValueMap.Key] = keyValueMap.Value.AsObject;
		}
		if (typesDict.Count > 0)
			pvpRewards[key] = typesDict;
		
		LoadTournamentRewards();
	}

	/// <summary>
	/// Adds the reward sections for the current rankings named by PVPCommunicationManager. Keys are
	/// "rewards_&lt;alliance ranking&gt;" and "rewards_&lt;ranking&gt;". It rereads pvp.json, and
	/// it returns early when there are no alliance rewards or when both ranking names are empty.
	/// </summary>
	public void LoadTournamentRewards(){

		if(this.pvpRewardsAlliances.Count == 0){
			return;
		}
		if(string.IsNullOrEmpty(PVPCommunicationManager.currentRanking) && string.IsNullOrEmpty(PVPCommunicationManager.currentRankingAlliances)){
			return;
		}
		
		StreamReader sr = new StreamReader( Application.persistentDataPath + "/pvp.json" );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objPVP = JSON.Parse( json ).AsObject;
		
		string key = "rewards_" + PVPCommunicationManager.currentRankingAlliances;
		ObmelorDictionary<string, JSONClass> typesDict = new ObmelorDictionary<string, JSONClass>();
		foreach (KeyValuePair<string,JSONNode> keyValueMap in objPVP[key].AsObject)
		{
			typesDict[keyValueMap.Key] = keyValueMap.Value.AsObject;
		}
		
		if (typesDict.Count > 0)
			pvpRewardsAlliances[key] = typesDict;

		key = "rewards_" + PVPCommunicationManager.currentRanking;
		typesDict = new ObmelorDictionary<string, JSONClass>();
		foreach (KeyValuePair<string,JSONNode> keyValueMap in objPVP[key].AsObject)
		{
			typesDict[keyValueMap.Key] = keyValueMap.Value.AsObject;
		}

		if (typesDict.Count > 0)
			pvpRewards[key] = typesDict;
	}
	
	/// <summary>
	/// Returns the BuildingData created by LoadBuildings for the given type, or null for a type not
	/// in the switch.
	/// </summary>
	public BuildingData GetBuildingByType(BuildingType type) {
		switch( type ) {
			case BuildingType.HANGAR:
				return _hangar;
			case BuildingType.DEFENSE:
				return _defense;
			case BuildingType.EXTRACTOR_T:
				return _extractorTitianum;
			case BuildingType.EXTRACTOR_U:
				return _extractorUranium;
			case BuildingType.ACADEMY:
				return _academy;
			case BuildingType.MAIN_BASE:
				return _mainBase;
			case BuildingType.ALLIANCE:
				return _alliances;
			case BuildingType.FORGE:
				return _forge;
			case BuildingType.MARKET:
				return _market;
		}
		return null;
	}
	
	/// <summary>
	/// Looks up a global by the enum member's name. It returns null when globals is not loaded yet.
	/// When the key is missing, it logs two errors and returns null.
	/// </summary>
	public SimpleJSON.JSONNode GetGlobal(GLOBAL g) {
		if ( globals == null ) {
			return null;
		}
		if ( globals.AsObject.ContainsKey( g.ToString() ) )
			return globals[ g.ToString() ];
		Debug.LogError( string.Format( "{0} global not found", g.ToString() ) );
		Debug.LogError( globals[ g.ToString() ] );
		return null;
	}
	
	/// <summary>
	/// Writes each bundled initial titan image to persistentDataPath as &lt;asset name&gt;.png, but
	/// only when that file does not exist yet, so existing files are never overwritten.
	/// </summary>
	public void CopyInitialTitansPhotos() {
		foreach ( TextAsset a in SharedImagesManagerEx.Instance.initialTitanImages ) {
			string path = Application.persistentDataPath + "/" + a.name + ".png";
			if ( !File.Exists( path ) )
				File.WriteAllBytes( path, a.bytes );
		}
	}
	
	/// <summary>
	/// Parses defense.json. It fills the per-defense stats and metadata, the defense constants, and
	/// the per-level building data with slot lists and per-turret counts.
	/// </summary>
	void LoadDefensesesBuilding() {
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "defense" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objDefense = JSON.Parse( json ).AsObject;
				
		defensesData = new ObmelorDictionary<string, DefenseData>();
		
		JSONClass defensesNode = objDefense["defenses"].AsObject;
		
		foreach(KeyValuePair<string, JSONNode> keyValue in defensesNode)
		{
			JSONClass data = keyValue.Value.AsObject;
			DefenseData def = new DefenseData();
			
			def.levelMax = data["level_max"].AsInt;
			def.armorMin = data["armor_min"].AsFloat;
			def.armorMax = data["armor_max"].AsFloat;
			def.armorLast = data["armor_last"].AsFloat;
			def.dpsMin = data["dps_min"].AsFloat;
			def.dpsMax = data["dps_max"].AsFloat;
			def.dpsLast = data["dps_last"].AsFloat;
			def.bonusMin = data["bonus_min"].AsFloat;
			def.bonusMax = data["bonus_max"].AsFloat;
			def.bonusLast = data["bonus_last"].AsFloat;
			def.range = data["range"].AsFloat;
			def.cadency = data["cadency"].AsFloat;
			def.defenseType = data["type"].Value;
			def.prefab = data["prefab"].Value;
			def.scale = data["scale"].AsInt;
			
			defensesData[keyValue.Key] = def;
		}
		
		JSONClass constsNode = objDefense["const"].AsObject;
		
		numEvos = constsNode[ "evos_num" ].AsInt;
		defensesLevelMax = constsNode[ "level_max" ].AsInt;
		defensesPointsToUnlock = constsNode[ "unlock_min" ].AsInt;
		resetPointsCredits = constsNode[ "reset_points_credits" ].AsInt;
		
		JSONClass levelNode = objDefense["levels"].AsObject;
		
		defenseBuildingData = new ObmelorDictionary<int, DefenseBuildingData>();
		foreach (KeyValuePair<string,JSONNode> keyValue in levelNode)
		{
			JSONClass info = keyValue.Value.AsObject;
			DefenseBuildingData building = new DefenseBuildingData();
			building.points = info["points"].AsInt;
			
			JSONArray slotArray = info["slots"].AsArray;
			building.slots = new int[slotArray.Count];
			for(int i = 0; i < slotArray.Count; i++)
			{
				building.slots[i] = slotArray[i].AsInt;
			}			
			
			building.slot_turrets = info["slot_turrets"].AsInt;
			building.doorArmor = info["door"].AsInt;
			building.max_turrets = info["max_turrets"].AsInt;
			building.maxTitans = info["titans"].AsInt;
			
			// The per-turret counts are read for a fixed list of ten names. GetTurretUnlockLevel
			// and GetNewTurrets look up these same names.
			ObmelorDictionary<string, int> tmpTurrets = new ObmelorDictionary<string, int>();
			tmpTurrets["canon"] = info["canon"].AsInt;
			tmpTurrets["dps"] = info["dps"].AsInt;
			tmpTurrets["ghost"] = info["ghost"].AsInt;
			tmpTurrets["laser"] = info["laser"].AsInt;
			tmpTurrets["mine"] = info["mine"].AsInt;
			tmpTurrets["missile"] = info["missile"].AsInt;
			tmpTurrets["mortar"] = info["mortar"].AsInt;
			tmpTurrets["shield"] = info["shield"].AsInt;
			tmpTurrets["tesla"] = info["tesla"].AsInt;
			tmpTurrets["wall"] = info["wall"].AsInt;
			
			building.turrets = tmpTurrets;
			
			defenseBuildingData [int.Parse(keyValue.Key)] = building;						
		}
	}
	
	/// <summary>
	/// Rereads forge.json to build the titan collections. Each one has its class, category, attack
	/// type, modification, pilot name and active flag, and goes into both titanTypes and
	/// titanTypesPlain.
	/// </summary>
	void LoadCollections(){
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "forge" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objForge = JSON.Parse( json ).AsObject;
		
		titanTypes = new ObmelorDictionary<int, TitanCollectionData>();
		titanTypesPlain = new List<TitanCollectionData>();
		foreach ( KeyValuePair<string,JSONNode> keyValue in objForge["collections"].AsObject )
		{
			TitanClass titanClass = Utils.GetClassByString((string)keyValue.Value.AsObject["class"]);
			TitanCategory titanCategory = Utils.GetCategoryByString((string)keyValue.Value.AsObject["cat"]);			
			AttackType attackType = Utils.GetAttackTypeByString((string)keyValue.Value.AsObject["attack"]);
			TitanPartModification titanMod = Utils.GetModificationByString((string)keyValue.Value.AsObject["mod"]);
			string pilotName = keyValue.Value.AsObject["pilot"].Value;
			bool active = !keyValue.Value.AsObject["inactive"].AsBool; 
			TitanCollectionData titanCollData = new TitanCollectionData(int.Parse(keyValue.Key), pilotName, titanClass, titanCategory, attackType, titanMod, active);
			titanTypes[int.Parse(keyValue.Key)] = titanCollData;
			titanTypesPlain.Add(titanCollData);
		}
	}
	
	/// <summary>
	/// Reminder notifications map an integer key to an integer value from notifications.json.
	/// </summary>
	void LoadNotifications(){
		string route = string.Format( "{0}/{1}.json", Application.persistentDataPath, "notifications" );
		StreamReader sr = new StreamReader( route );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objNotifications = JSON.Parse( json ).AsObject;
		
		reminderNotifications = new ObmelorDictionary<int, int>();
		foreach(KeyValuePair<string, JSONNode> keyvalue in objNotifications["notifications"].AsObject){
			reminderNotifications.Add(int.Parse(keyvalue.Key), keyvalue.Value.AsInt);
		}
	}
	
	void LoadTurretsModels()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "defense_models" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objTurretModels = JSON.Parse( json ).AsObject;
		turretModels = new ObmelorDictionary<string, TurretModelData>();

		foreach(KeyValuePair<string, JSONNode> keyValue in objTurretModels["models"].AsObject)
		{
			TurretModelData data = new TurretModelData(keyValue.Value.AsObject);
			turretModels.Add(keyValue.Key, data);
		}
	}
	
	/// <summary>
	/// Only the "rookie" shop is built, from the const and shop sections. Pieces, resources, pilot
	/// cards and artifacts are kept as raw objects by key.
	/// </summary>
	void LoadMarketData()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "black_market" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objMarket = JSON.Parse( json ).AsObject;
		marketData = new ObmelorDictionary<MarketShopType, MarketShop>();

		JSONClass constNode = objMarket[ "const" ].AsObject;
		MarketShopType rookieType = MarketShop.GetMarketShopTypeByName( "rookie" );
		MarketShop rookieMarket = new MarketShop( rookieType, constNode, objMarket[ "shop" ].AsObject );
		marketData[ rookieType ] = rookieMarket;

		marketPieces = new ObmelorDictionary<string, JSONClass>();

		foreach( KeyValuePair<string, JSONNode> keyValue in objMarket[ "pieces" ].AsObject ) {
			marketPieces[ keyValue.Key ] = keyValue.Value.AsObject;
		}

		marketResources = new ObmelorDictionary<string, JSONClass>();
		foreach( KeyValuePair<string, JSONNode> keyValue in objMarket[ "resources" ].AsObject ) {
			marketResources[ keyValue.Key ] = keyValue.Value.AsObject;
		}

		marketPilotCards = new ObmelorDictionary<string, JSONClass>();
		foreach( KeyValuePair<string, JSONNode> keyValue in objMarket[ "pilot_cards" ].AsObject ) {
			marketPilotCards[ keyValue.Key ] = keyValue.Value.AsObject;
		}

		marketArtifacts = new ObmelorDictionary<string, JSONClass>();
		foreach( KeyValuePair<string, JSONNode> keyValue in objMarket[ "artifacts" ].AsObject ) {
			marketArtifacts[ keyValue.Key ] = keyValue.Value.AsObject;
		}
	}

	/// <summary>
	/// Each time box combines its entry under boxes with a separate top-level object named
	/// "box_&lt;id&gt;". For example, box "3" also reads "box_3".
	/// </summary>
	void LoadTimeBoxes()
	{
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "time_box" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objTimeBox = JSON.Parse( json ).AsObject;

		JSONClass boxes = objTimeBox["boxes"].AsObject;
		timeBoxes = new ObmelorDictionary<int, TimeBoxData>();

		foreach(KeyValuePair<string,JSONNode> keyValue in boxes)
		{
			TimeBoxData data = new TimeBoxData( int.Parse(keyValue.Key), keyValue.Value.AsObject, objTimeBox["box_"+keyValue.Key].AsObject);
			timeBoxes[int.Parse(keyValue.Key)] = data;
		}
	}

	/// <summary>
	/// Returns the first building level, in the enumeration order of defenseBuildingData, whose
	/// count for this turret is above 0. It returns -1 when no level allows the turret.
	/// </summary>
	public int GetTurretUnlockLevel(string turret)
	{
		
		foreach(KeyValuePair<int,DefenseBuildingData> keyvalue in defenseBuildingData){
			if(keyvalue.Value.turrets[turret] > 0){
				return keyvalue.Key;
			}
		}
		return -1;
	}

	/* Return the reward in the pvp Match */
	public TrophiesData GetTrophies(int myTrophies, int hisTrophies){
		int difference = myTrophies - hisTrophies;
		List<int> keysData = new List<int>();
		foreach(int key in pvpTrophies.Keys){
			keysData.Add(key);
		}
		keysData.Sort();
		keysData.Reverse();
		for(int i = 0, total = keysData.Count; i < total; i++){
			int key = keysData[i];
			if(i == keysData.Count-1){
				return pvpTrophies[key];
			}
			if(difference >= key){
				return pvpTrophies[key];
			}
		}

		return new TrophiesData(0,0);
	}

	/// <summary>
	/// Lists, comma-separated, the turrets that level i allows but level i - 1 did not. At level 1,
	/// every turret with a count above 0 is listed. For example, if laser goes from 0 to 1 and wall
	/// stays at 2, the result is "laser". Levels i and i - 1 must both exist in
	/// defenseBuildingData.
	/// </summary>
	public string GetNewTurrets(int i){
		List<string> toReturn = new List<string>();
		ObmelorDictionary<string, int> previous = (i == 1) ? null : defenseBuildingData[i-1].turrets;
		ObmelorDictionary<string, int> actual = defenseBuildingData[i].turrets;
		foreach(KeyValuePair<string, int> keyvalue in actual){
			if(keyvalue.Value > 0){
				if(previous == null || (previous != null && previous[keyvalue.Key] == 0)){
					toReturn.Add(keyvalue.Key);
				}
			}
		}
		return string.Join(",",toReturn.ToArray());
	}

	public string GetDoorModel(int levelType){
		return string.Empty;
	}

	/// <summary>
	/// Picks the model suffix for a defense at a level. It takes the defense's armor, DPS or bonus
	/// (as named by its model reference), rounds it, and counts how many leading thresholds in
	/// values it reaches. Fewer than two gives no suffix. For example, thresholds [0, 100, 200] and
	/// a value of 150 reach two, giving "_Ev1". A value of 250 gives "_Ev2".
	/// </summary>
	public string GetPVEModelSuffix(string defense, int level, int levelType){
		string define = turretModels[defense].reference;
		List<int> data = turretModels[defense].values;
		int value = 0;
		if(define == "armor"){
			value = Mathf.RoundToInt(defensesStats[defense].GetArmor(level, levelType));
		}else
		if(define == "dmg"){
			value = Mathf.RoundToInt(defensesStats[defense].GetDPS(level, levelType));
		}else
		if(define == "bonus"){
			value = Mathf.RoundToInt(defensesStats[defense].GetBonus(level, levelType));
		}
		int other = 0;
		foreach(int xValue in data){
			if(value < xValue){
				break;
			}
			other++;
		}
		if(other < 2){
			return string.Empty;
		}
		return "_Ev" + (other-1).ToString();
	}

	/// <summary>
	/// Returns the normal level ids whose reward_artifact object has a key equal to the artifact's
	/// lower-cased rarity. Each id is listed once.
	/// </summary>
	public List<int> GetLevelsContainingArtifact(Artifact artifact){
		List<int> toReturn = new List<int>();
		foreach(KeyValuePair<int, JSONClass> keyValue in this.levelArtifacts[PVEMode.NORMAL]){
			JSONClass j = keyValue.Value.AsObject["reward_artifact"].AsObject;
			int sektor = levelGeneratorData[PVEMode.NORMAL][keyValue.Key].sector;
			if(toReturn.Contains(keyValue.Key)){
				continue;
			}
			if(j.ContainsKey(artifact.rarity.ToString().ToLower())){
				toReturn.Add(keyValue.Key);
			}
		}
		return toReturn;
	}

	public int GetCardsToUnlock(string pilot){
			return 1;
	}

	/// <summary>
	/// Returns every normal level whose card chances include this pilot name, in the enumeration
	/// order of the normal level table.
	/// </summary>
	public List<LevelGeneratorData> GetLevelsContainingCards(string pilot){
		List<LevelGeneratorData> toReturn = new List<LevelGeneratorData>();

		foreach(LevelGeneratorData g in levelGeneratorData[PVEMode.NORMAL].Values){
			if(g.pilotsCardsChances.ContainsKey(pilot)){
				toReturn.Add(g);
			}
		}

		return toReturn;
	}

	/// <summary>
	/// Despite its parameter name, this counts the normal levels whose sector equals the argument.
	/// </summary>
	public int GetNumLevelsForSector(int level){
		int toReturn = 0;
		foreach(LevelGeneratorData g in levelGeneratorData[PVEMode.NORMAL].Values){
			if(g.sector == level){
				toReturn ++;
			}
		}

		return toReturn;
	}

	/// <summary>
	/// Returns the first collection that matches class, category and modification. Passing
	/// AttackType.NONE skips the attack type check. It returns null when nothing matches.
	/// </summary>
	public TitanCollectionData GetTitanCollectionData(TitanClass titanClass, TitanCategory titanCategory, AttackType attackType, TitanPartModification partModification){
		foreach(TitanCollectionData titanCollData in titanTypes.Values)
		{
			if(titanCollData.titanClass != titanClass)
			{
				continue;	
			}
			
			if(titanCollData.category != titanCategory)
			{
				continue;	
			}
			
			if(attackType != AttackType.NONE && titanCollData.attackType != attackType)
			{
				continue;	
			}
			
			if(titanCollData.modification != partModification)
			{
				continue;	
			}
			
			return titanCollData;
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first roll, in list order, whose diff is at least the given value, or the last
	/// roll when none is. For example, with roll diffs 0.2, 0.5 and 1.0, a value of 0.3 picks the
	/// 0.5 roll and 1.4 picks the 1.0 roll. An empty rollData list makes the fallback index -1 and
	/// throws.
	/// </summary>
	public AutoBattleRollData GetRollData(float diff){
		AutoBattleRollData toReturn = null;
		foreach(AutoBattleRollData roll in newAutoBattleData.rollData){
			if(diff <= roll.diff){
				toReturn = roll;
				break;
			}
		}
		if(toReturn == null){
			toReturn = newAutoBattleData.rollData[newAutoBattleData.rollData.Count-1];
		}
		return toReturn;
	}

	/// <summary>
	/// Returns the first time box whose start is strictly before now and whose start plus duration
	/// is strictly after now. A box is therefore not current at its exact start or end second. It
	/// returns null when no box is current.
	/// </summary>
	public TimeBoxData GetCurrentTimeBox(){
		foreach(TimeBoxData box in timeBoxes.Values){
			int t = Utils.GetTimestamp();
			if(box.startTS < t && (box.startTS + box.duration) > t){
				return box;
			}
		}
		return null;
	}



	/// <summary>
	/// Parses video_ads.json. The resources and boosters sections each become a table of their own
	/// IVideoAds type keyed by integer id, and the constants are kept raw.
	/// </summary>
	public void LoadVideoAdsData(){
		StreamReader sr = new StreamReader( string.Format( "{0}/{1}.json", Application.persistentDataPath, "video_ads" ) );
		string json = sr.ReadToEnd();
		sr.Close();
		JSONClass objVideoAds = JSON.Parse( json ).AsObject;

		videoAdsConsts = objVideoAds["const"].AsObject;

		JSONClass resourceAds = objVideoAds["resources"].AsObject;
		videoAdsData = new ObmelorDictionary<string, ObmelorDictionary<int, IVideoAds>>();
		ObmelorDictionary<int, IVideoAds> resources = new ObmelorDictionary<int, IVideoAds>();
		foreach(KeyValuePair<string,JSONNode> keyValue in resourceAds){
			ResourcesVideoAds data = new ResourcesVideoAds(keyValue.Value.AsObject);
			resources.Add(int.Parse(keyValue.Key), data);
		}
		videoAdsData["resources"] = resources;
		JSONClass boostersAds = objVideoAds["boosters"].AsObject;
		ObmelorDictionary<int, IVideoAds> boosters = new ObmelorDictionary<int, IVideoAds>();
		foreach(KeyValuePair<string,JSONNode> keyValue in boostersAds){
			BoosterVideoAds data = new BoosterVideoAds(keyValue.Value.AsObject);
			boosters.Add(int.Parse(keyValue.Key), data);
		}
		videoAdsData["boosters"] = boosters;
	}

	/// <summary>
	/// Returns the first normal level in enumeration order whose sector matches, or null when none
	/// does.
	/// </summary>
	public LevelGeneratorData GetFirstLevelInSector(int sector){
		foreach(LevelGeneratorData level in levelGeneratorData[PVEMode.NORMAL].Values){
			if(level.sector == sector){
				return level;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the highest sector number among the normal levels, or 0 when there are none.
	/// </summary>
	public int GetLastSector(){
		int toReturn = 0;
		foreach(LevelGeneratorData level in levelGeneratorData[PVEMode.NORMAL].Values){
			toReturn = Mathf.Max(toReturn, level.sector);
		}
		return toReturn;
	}
	
	/// <summary>
	/// Resolves the defense name from its id. It returns false when the name is empty, and
	/// otherwise returns true when the defense's autobattle_hide value is 0. The name must be a key
	/// of defensesDescritpionData.
	/// </summary>
	public bool TurretUsedInAutoBattle( int id )
	{
		var name = DefenseEditorManager.getDefenseNameBasedOnID(id);
		if (string.IsNullOrEmpty(name)){
			return false;
		}
		return GameDataManager.Instance.defensesDescritpionData[name].autobattleHide == 0;
	}
	
	/// <summary>
	/// Same lookup as TurretUsedInAutoBattle, but it tests pve_hide. An empty name is logged and
	/// gives false.
	/// </summary>
	public bool TurretUsedInPve( int id )
	{
		var name = DefenseEditorManager.getDefenseNameBasedOnID(id);

		if (string.IsNullOrEmpty(name)){
			Debug.Log("Turret " + name);
			return false;
		}
		return (!string.IsNullOrEmpty(name)) && GameDataManager.Instance.defensesDescritpionData[name].pveHide == 0;
	}
	
	/// <summary>
	/// Returns true whenever DefenseEditorManager resolves the id to a non-empty name. It does not
	/// consult the loaded defense data.
	/// </summary>
	public bool IsTurret( int id )
	{
		var name = DefenseEditorManager.getDefenseNameBasedOnID(id);
		if (string.IsNullOrEmpty(name))
		{
			Debug.Log("Turret " + name);
			return false;
		}
		return true;
	}
}
