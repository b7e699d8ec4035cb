/// <summary>
/// Plain record of an id, a name, an alliance flag and a rank.
/// </summary>
public class AlliancePlayerData
{
    public int id;
    public string name;
    public FlagAlliance flag;
    public int rank;
}
