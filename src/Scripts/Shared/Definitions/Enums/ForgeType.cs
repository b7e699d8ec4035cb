public enum ForgeType
{
    FREE_ONLY = 0,
    PREMIUM,
    FREE,
    PILOTS,
    OTHER
}
