/*
 * Main menu bar modes: ASSEMBLE is 0, UPGRADE is 1 and FORGE is 2.
 */
using UnityEngine;

public enum MainMenuBarType
{
	ASSEMBLE, 
	UPGRADE, 
	FORGE, 
}
