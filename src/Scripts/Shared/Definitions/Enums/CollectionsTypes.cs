/// <summary>
/// Collection kinds BASIC, HYBRID and SECRET, numbered 0 to 2.
/// </summary>
public enum CollectionsTypes
{
    BASIC = 0,
    HYBRID,
    SECRET,
}
