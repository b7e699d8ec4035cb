public enum ArtifactCelebrationType
{
    NONE = 0,
    RANK_UP
}
