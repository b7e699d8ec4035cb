/*
 * Receives the pilot chosen from a pilots panel.
 */
using UnityEngine;

public interface IPilotsPanelReceiver
{
	void SelectPilot(UINewAcademyPilot pilot);
}
