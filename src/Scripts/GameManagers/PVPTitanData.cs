/// <summary>
/// One titan's entry in a PvP log: pilot, class, power, medals.
/// </summary>
public class PVPTitanData
{
    public string pilot;
    public string titanClass;
    public int power;
    public int medals;
}
