/*
 * Plain data structs with no behavior that hold alliance settings: rank permission flags and
 * player caps, level-up and resource-sending limits, war rewards, steps and join costs, attack and
 * defend counts, and timing values. AllianceData gathers them, mostly in ObmelorDictionary maps
 * keyed by int, with warRewards and attacksDefends nested two levels deep.
 */
using SimpleJSON;

public struct AllianceRanksData
{
    public int maxPlayers;
    public bool name;
    public bool alliance;
    public bool ranks;
    public bool accept;
    public bool level_up;
    public bool defenses;
    public bool deploy;
    public bool join_war;
}

/// <summary>
/// Numbering starts at 1, so the default value 0 matches no language.
/// </summary>
public enum AllianceLanguages
{
	ENGLISH = 1,
	SPANISH,
	GERMAN,
	FRENCH,
	RUSSIAN,
	ITALIAN,
	PORTUGUESE
}

public struct AllianceLevelUpRequirments
{
	public int power;
	public int t;
	public int u;
}

public struct AllianceSendResources
{
    public int pieces;
    public int artifacts;
    public TitanCategory maxQuality;
    public TitanSubCategory maxRarity;
    public ArtifactRarity maxArtifactRarity;
    public int t;
    public int u;
    public int time;
}

public struct ForgeResources
{
    public int t;
    public int u;
}

public struct AllianceWarsSteps
{
	public int step01;
	public int step02;
	public int step03;
}

public struct AllianceWarsRewardsData
{
    public int c;
    /// <summary>
    /// Pieces and pilots stay as raw SimpleJSON arrays, so readers must walk the nodes themselves.
    /// </summary>
    public JSONArray pieces;
    public JSONArray pilots;
}

public struct AllianceAttacksDefends
{
    public int attacks;
    public int defends;
}

public struct AllianceData
{
    public int[] editAllianceCost;
    public AllianceSendResources sendResources;
    public ObmelorDictionary<int, AllianceRanksData> ranks;
    public ObmelorDictionary<int, ObmelorDictionary<int, AllianceWarsRewardsData>> warRewards;
    public ObmelorDictionary<int, ForgeResources> joinWarCosts;
    public ObmelorDictionary<int, AllianceWarsSteps> warsSteps;
    public bool warsEnabled;
    public ObmelorDictionary<int, ObmelorDictionary<int, AllianceAttacksDefends>> attacksDefends;
    public int attacksReloadTime;
    public int warsMarginTime;
    public int attackingTime;
    public int editingTime;
    public int flagsPerMinute;
    public int updateTime;
    public ObmelorDictionary<int, DefenseBuildingData> defenseBuildingData;
}
