/*
 * Speed-up kinds with explicit values 0, 1 and 2.
 */
using UnityEngine;

public enum SpeedUpType {
	BUILDING_UPGRADE = 0, 
	ASSAMBLE = 1, 
	REAPIR = 2, 
}
