/*
 * Routes chat-channel pushes to the chat manager, each with its data object: global and alliance
 * messages go to OnMessageReceived along with their type, and log messages go to LogReceived. When
 * the socket opens, the chat manager is told it is connected.
 */
using SimpleJSON;
using UnityEngine;
using BestHTTP.WebSocket;

public class ChatMessageNotification : BaseServerNotification
{
	const string ConfigChannel = "chat";
	
	const string TypeGlobalMessage = "global";
	const string TypeAlliancelMessage = "alliance";
	const string TypeLog = "log";

	protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
	{
		Debug.Log(channel);
		Debug.Log(obj);
		Debug.Log(type);
		
		if (channel == ConfigChannel)
		{
			if (type == TypeGlobalMessage || type == TypeAlliancelMessage)
			{
				ChatManager.Instance.OnMessageReceived(type, obj["data"].AsObject);
				return true;
			}
		}
		
		if (channel == ConfigChannel && type == TypeLog)
		{
			ChatManager.Instance.LogReceived(obj["data"].AsObject);
			return true;
		}
		return false;
	}

    public override void OnOpen(WebSocket ws)
    {
		ChatManager.Instance.OnConnected();
    }
}
