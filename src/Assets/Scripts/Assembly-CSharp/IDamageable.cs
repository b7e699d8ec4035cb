/*
 * Reports a hit together with the attacking GameObject.
 */
using UnityEngine;

public interface IDamageable
{
	void WasHit(GameObject attacker);
}
