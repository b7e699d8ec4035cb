/*
 * A titan display managed by a hangar controller. It holds an index, a load tag, a common-hangar
 * flag, collection data and a titan. It also has lifecycle steps from PreInit through PostInit,
 * ReInit and Reset, and a switch callback that receives the visualizer and an int.
 */
using System;
using UnityEngine;

public interface ITitanVisualizable
{
	int GetIndex();
	void SetIndex(int i);

	void SetLoadTag(string loadTag);

	bool IsInCommonHangar();
	void SetIsInCommonHangar(bool isInCommonHangar);
	
	TitanCollectionData GetCollectionData();
	Titan GetTitan();

	/// <summary>
	/// delayShow defaults to false and loadTag defaults to null.
	/// </summary>
	void PreInit(TitanCollectionData aCollectionData, IHangarController aController, bool delayShow = false, string loadTag = null);

	void PostInit();

	void ReInit();

	void Reset();

	void RefreshData();

	void RepairPressed();

	void PrepareForMiniTutorial();

	bool IsInViewport();

	GameObject GetGameObject();
	Transform GetTransform();

	void SetOnSwitchCallback(Action<ITitanVisualizable, int> onSwitch);
}
