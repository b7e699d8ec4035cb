/// <summary>
/// Normal is an alias of NONE (0), so both compare equal; RANK_UP is 1.
/// </summary>
public enum ArtifactCelebrationType
{
    NONE = 0,
    Normal = NONE,
    RANK_UP
}
