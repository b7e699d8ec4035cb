using UnityEngine;

/// <summary>
/// Members are numbered 0 to 4 by declaration order, so inserting one shifts the numbers of those
/// after it.
/// </summary>
public enum HangarStatus
{
	IDLE,		//Has no Titan
	WORKING,	//Assembling Titan
	WAITING_TO_COLLECT,	//Has a titan ready to be collected
	UPGRADING,	//Upgrading the Assembling Hangar
	UPGRADED,	//Hangar has been upgraded
}
