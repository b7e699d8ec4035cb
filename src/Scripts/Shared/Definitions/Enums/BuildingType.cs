public enum BuildingType
{
    FORGE = 0,
    HANGAR,
    DEFENSE,
    EXTRACTOR_T, //Extractor of Titanium
    EXTRACTOR_U, //Extractor of Uranium
    ACADEMY,
    MAIN_BASE,
    MARKET,
    ALLIANCE,
    /// <summary>
    /// COUNT is 9; new types go before it to keep it accurate.
    /// </summary>
    COUNT
}
