/*
 * Claims config-channel version pushes so that no later handler receives them, and takes no other
 * action on them.
 */
using SimpleJSON;
using UnityEngine;

public class ConfigServerNotification : BaseServerNotification
{
	const string ConfigChannel = "config";
	const string VersionType = "version";
	
	protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
	{
		if (channel == ConfigChannel && type == VersionType)
		{
			return true;
		}

		return false;
	}
}
