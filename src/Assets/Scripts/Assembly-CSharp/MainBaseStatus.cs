/*
 * Main base states: IDLE is 0, UPGRADING is 1 and UPGRADED is 2.
 */
using UnityEngine;

public enum MainBaseStatus
{
	IDLE, 
	UPGRADING, 
	UPGRADED,
}
