/// <summary>
/// An alliance member as listed: identity, icon, power, rank, alliance, hashes and state.
/// PlayerAllianceRanks numbers the ranks from leader at 1 to member at 4.
/// </summary>
public class AlliancePlayer
{
    public static class PlayerAllianceRanks
    {
        public const int LEADER = 1;
        public const int COLEADER = 2;
        public const int OFFICER = 3;
        public const int MEMBER = 4;
    }

    public string playerId;
    public string playerName;
    public int icon;
    public int power;
    public int rank;
    public int allianceId;
    public string allianceName;
    public string mapHash;
    public string dataHash;
    public string state;
}
