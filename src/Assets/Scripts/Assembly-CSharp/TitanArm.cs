using UnityEngine;

public enum TitanArm
{
	NONE,
	LEFT,
	RIGHT
}
