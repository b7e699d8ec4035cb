/*
 * Counts destroyed turrets; addTurretDestoryed adds one each call.
 */
using UnityEngine;

public class StatisticsTitans : MonoBehaviour
{
	public int turretsDestoryed;

	public void addTurretDestoryed()
	{
		turretsDestoryed++;
	}
}
