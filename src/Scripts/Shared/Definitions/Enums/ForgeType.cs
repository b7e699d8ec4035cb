/// <summary>
/// FREE_CYCLICAL and FREE_ONLY are both 0, so they compare equal; PREMIUM is 1.
/// </summary>
public enum ForgeType
{
    FREE_ONLY = 0,
    FREE_CYCLICAL = FREE_ONLY,
    PREMIUM,
    FREE,
    PILOTS,
    OTHER
}
