/*
 * Speed-up entry holding c, a time, an active flag, an order and an id.
 */
using UnityEngine;

public struct SpeedUp
{
	public int c;

	public int time;

	public bool active;

	public int order;

	public int id;
}
