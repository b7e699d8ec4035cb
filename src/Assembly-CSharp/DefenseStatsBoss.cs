/// <summary>
/// Fixed boss defense stats: armor, range, DPS and cadency.
/// </summary>
public class DefenseStatsBoss
{
	public float armor;

	public float energyRange;

	public float energyDPS;

	public float cadency;
}
