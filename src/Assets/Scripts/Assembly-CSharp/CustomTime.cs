using System;
using UnityEngine;

public static class CustomTime
{
	static double _serverTime;
	static float _syncedAt;

	// seconds since epoch as last told by the server; advances with real time since then
	public static double serverTime {
		get { return _serverTime <= 0 ? (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds : _serverTime + (Time.realtimeSinceStartup - _syncedAt); }
		set { _serverTime = value; _syncedAt = Time.realtimeSinceStartup; }
	}

	public static string GetFormatedTimestamp(int ts)
	{
		return new DateTime(1970, 1, 1).AddSeconds(ts).ToLocalTime().ToString("dd/MM/yyyy HH:mm");
	}
}
