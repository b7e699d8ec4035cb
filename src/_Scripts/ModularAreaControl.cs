using UnityEngine;

// A modular area tile (grid layer 3): changes the speed of titans crossing it by bonus.
public class ModularAreaControl : MonoBehaviour {
	public float bonus;
}
