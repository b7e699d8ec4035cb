/// <summary>
/// One resolved set of armor, DPS and bonus values for a defense.
/// </summary>
public class DefenseDataSpecific
{
	public float armor;

	public float dps;

	public float bonus;
}
