/// <summary>
/// Groups an artifact, a celebration type and a level, all set once by the constructor and left
/// public.
/// </summary>
public class ArtifactCelebrationData
{
    public Artifact artifact;
		public ArtifactCelebrationType celebrationType;
    public int level;
		public ArtifactCelebrationData(ArtifactCelebrationType aType, Artifact aArtifact, int aLevel)
		{
				celebrationType = aType;
				level = aLevel;
				artifact = aArtifact;
		}
}
