/*
 * Pluggable behaviour for a hangar titan visualizer. Each member takes the HangarTitanVisualizer
 * it acts on. The members cover awake and update ticks, the initialization steps, refreshing data,
 * life and repair-cost display, and pilot presses.
 */
using UnityEngine;

public interface IChangableHangarVisualizerLogic
{

	void AwakeLogic(HangarTitanVisualizer hangarVisualizer);
	void UpdateLogic(HangarTitanVisualizer hangarVisualizer);

	void PreInitLogic(HangarTitanVisualizer hangarVisualizer);

	Titan GetTitanRT(HangarTitanVisualizer hangarVisualizer);
	HangarBuilding GetAssembler(HangarTitanVisualizer hangarVisualizer);
	void InitSetMaterialsLogic(HangarTitanVisualizer hangarVisualizer, Titan rt);
	/// <summary>
	/// delayShow defaults to false when the caller omits it.
	/// </summary>
	void InitEndLogic(HangarTitanVisualizer hangarVisualizer, bool delayShow = false);

	void RefreshDataPanelsLogic(HangarTitanVisualizer hangarVisualizer);

	void SetLifeOuter(HangarTitanVisualizer hangarVisualizer);

	void SetRepairCostButtonValues(HangarTitanVisualizer hangarVisualizer, int[] cost);

	void PilotPressedOuter(HangarTitanVisualizer hangarVisualizer, IHangarController controller);
}
