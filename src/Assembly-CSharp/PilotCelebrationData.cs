/// <summary>
/// Describes a pilot celebration. AcademyBuilding.AddCards fills it, and for upgrades SetStats
/// records the pilot's stats from before the medal change.
/// </summary>
public class PilotCelebrationData
{
	public PilotCelebrationType celebrationType;

	public string pilot;

	public int oldDamage;

	public int oldArmor;

	public int oldSpeed;

	public int oldRes;

	public PilotCelebrationData(PilotCelebrationType aCelebrationType, string aPilot)
	{
		this.celebrationType = aCelebrationType;
		this.pilot = aPilot;
	}

	public void SetStats(int aDamage, int aArmor, int aSpeed, int aRes)
	{
		this.oldDamage = aDamage;
		this.oldArmor = aArmor;
		this.oldSpeed = aSpeed;
		this.oldRes = aRes;
	}
}
