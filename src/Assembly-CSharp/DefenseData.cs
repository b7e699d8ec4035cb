/// <summary>
/// Static stats for a defense type: armor, DPS and bonus ranges, plus range, cadency, prefab and
/// scale.
/// </summary>
public class DefenseData
{
	public int levelMax;

	public float armorMin;

	public float armorMax;

	public float armorLast;

	public float dpsMin;

	public float dpsMax;

	public float dpsLast;

	public float bonusMin;

	public float bonusMax;

	public float bonusLast;

	public float range;

	public float cadency;

	public string defenseType;

	public string prefab;

	public int scale;
}
