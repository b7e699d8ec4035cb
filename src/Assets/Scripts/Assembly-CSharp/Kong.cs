// Stands in for the game's wrapper of the Kongregate sign-in and analytics service: no account, only load times.
using System;
using UnityEngine;

public class Kong : MonoBehaviour
{
	public static double lastTs;

	public static double GetNextTime()
	{
		double now = (DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
		double elapsed = now - lastTs;
		lastTs = now;
		return elapsed;
	}

	public void SetCommonProps()
	{
	}
}
