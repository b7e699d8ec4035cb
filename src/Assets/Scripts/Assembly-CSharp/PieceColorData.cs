/*
 * A colour entry keyed by an int, with armor and damage percentages.
 */
using UnityEngine;

public struct PieceColorData
{
	public int key;

	public Color color;

	public float percentageArmor;

	public float percentageDamage;
}
