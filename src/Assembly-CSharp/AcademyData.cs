/// <summary>
/// Holds two academy settings, passed in unchanged: the maximum pilot level and the unlock points.
/// </summary>
public class AcademyData
{
	public int pilotLevelMax;
	public int unlockPoints;

	public AcademyData(int aPilotLevelMax, int aUnlockPoints)
	{
		pilotLevelMax = aPilotLevelMax;
		unlockPoints = aUnlockPoints;
	}
}
