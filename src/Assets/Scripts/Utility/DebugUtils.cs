using UnityEngine;

public static class DebugUtils
{
	public static void Log(object message, Color color)
	{
		Debug.Log(string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), message));
	}

	// logged on every platform (the iOS console included)
	public static void LogIOSBoth(object message)
	{
		Debug.Log(message);
	}
}
