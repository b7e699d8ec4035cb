/*
 * Hangar controller queries and actions: initialization state, panel presses, navigation, the
 * centered object and clearing the selection.
 */
using UnityEngine;

public interface IHangarController
{
	bool IsInitialized();
	void TitanPanelPressed(GameObject go);
	bool GoToAssembler(HangarTitanVisualizer t);
	bool HomePressed();
	GameObject GetCentered();
	void ClearSelected();
}
