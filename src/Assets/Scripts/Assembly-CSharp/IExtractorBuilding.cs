/*
 * Extractor queries for capacity bounds, gathered amount, fill time and level, plus stat refresh
 * and gathered reset.
 */
using UnityEngine;

public interface IExtractorBuilding
{
	int max ();
	int min ();
	int gathered ();
	void updateStats ();
	void resetGathered();
	int timeToFill();
	int getCurrentLevel();
	BuildingData getBuildingData ();
}
