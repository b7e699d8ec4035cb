/*
 * Pluggable hangar-controller behaviour. Every member except the comparer receives the
 * HangarController it acts on as an argument. The members cover staged initialization, titan
 * validation, tutorial and sub-status changes, home-button handling and the ordering of titans.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IChangableHangarControllerLogic
{

	void FirstInit(HangarController hc);
	void MidInit(HangarController hc);
	void EndInit(HangarController hc);

	HangarBuilding GetHangar(HangarController hc);

	/// <summary>
	/// collectionData and titansFilter default to null, so a caller can validate by id alone.
	/// </summary>
	bool IsTitanValid(HangarController hc, int id, TitanCollectionData collectionData = null, IHangarTitansFilter titansFilter = null);
	void OnTitanValid(HangarController hc, int id, GameObject titanGo);

	void UpgradeFinishedOuter(HangarController hc);

	/// <summary>
	/// htTutorial is passed by ref, so the implementation can replace the caller's variable;
	/// ChangeStatusTutorialEnd receives that value later.
	/// </summary>
	void ChangeStatusTutorial(HangarController hc, TitanCollectionData t, ITitanVisualizable hangarTitanVisualizer, ref ITitanVisualizable htTutorial);
	void ChangeStatusTutorialEnd(HangarController hc, ITitanVisualizable htTutorial, List<ITitanVisualizable> titanPanels);
	void ChangeStatusEnd(HangarController hc);

	void ChangeSubStatusOuter(HangarController hc, HangarController.HangarSubStatus subStatus);


	bool HomePressedOuter(HangarController hc, HangarController.HangarSubStatus subStatus);
	void HomePressedShiftOuter(HangarController hc);
	void RefreshTitansOuter(HangarController hc);

	void TitanPanelPressedOuter(HangarController hc, GameObject go);

	/// <summary>
	/// Has the Comparison&lt;TitanCollectionData&gt; shape: a negative, zero or positive result
	/// places a before, level with or after b, so it can be passed to List.Sort.
	/// </summary>
	int CompareTitansCollectionHangar(TitanCollectionData a, TitanCollectionData b);
}
