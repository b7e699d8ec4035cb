/// <summary>
/// Per-level defense building settings: slots, turret limits, door armor, the titan cap and repair
/// cost.
/// </summary>
public class DefenseBuildingData
{
	public int points;

	public int[] slots;

	public int slot_turrets;

	public int max_turrets;

	public int doorArmor;

	public ObmelorDictionary<string, int> turrets;

	public int maxTitans;

	public int repairCostT;
}
