/// <summary>
/// Artifact rarities from POOR (0) to LEGENDARY (5); COUNT equals the number of rarities.
/// </summary>
public enum ArtifactRarity
{
    POOR = 0,
    COMMON,
    UNCOMMON,
    RARE,
    EPIC,
    LEGENDARY,
    COUNT
}
