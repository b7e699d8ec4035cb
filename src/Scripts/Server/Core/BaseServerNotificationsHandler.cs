/*
 * Takes raw WebSocket text, parses it as JSON, pulls out the channel, type and data strings, and
 * offers them to a fixed list of handlers in order until one returns true. Socket open is passed
 * to every handler, while close, unhandled-message and error events are ignored and return false.
 * CleanUp clears and releases the list.
 */
using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using SimpleJSON;

public class BaseServerNotificationsHandler : IRemoteDataSubscriber
{
	const string ChannelField = "channel";
	const string TypeField = "type";
	const string DataField = "data";

	List<IServerNotificationHandler> _subscribers;

	/// <summary>
	/// Registration order is dispatch order, so an earlier handler that claims a channel and type
	/// hides it from every handler after it.
	/// </summary>
	public BaseServerNotificationsHandler()
	{
		_subscribers = new List<IServerNotificationHandler>();
		_subscribers.Add(new BattleSeverNotification());
		_subscribers.Add(new ConfigServerNotification());
		_subscribers.Add(new MailboxServerNotification());
		_subscribers.Add(new InitServerNotification());
		_subscribers.Add(new ChatMessageNotification());
		_subscribers.Add(new SettingsNotification());
		_subscribers.Add(new AlliancesNotification());
	}

	public void CleanUp()
	{
		if (_subscribers != null)
		{
			_subscribers.Clear();
			_subscribers = null;
		}
	}

	public bool OnOpen(WebSocket ws)
	{
        int count = _subscribers.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                _subscribers[i].OnOpen(ws); 
            }
        }
		return false;
	}

	public bool OnClosed(WebSocket ws, UInt16 code, string message)
	{
		return false;
	}

	public bool OnMessage(WebSocket ws, string message)
	{
		int count = _subscribers.Count;
        if (count > 0)
        {
			string channel = string.Empty;
            string type = string.Empty;
			string data = string.Empty;
            // A missing field leaves its string empty, because GetData only writes when the key
            // exists. Handlers that need nested objects read them from jsonObject.
            JSONClass jsonObject = JSON.Parse(message).AsObject;
			GetData(jsonObject, ChannelField, ref channel);
			GetData(jsonObject, TypeField, ref type);
			GetData(jsonObject, DataField, ref data);
			for (int i = 0; i < count; ++i)
            {
				// The first handler to return true ends dispatch; if none does, false is returned.
				if (_subscribers[i].OnMessage(jsonObject, channel, type, data))
					return true;
            }
        }
		return false;
	}
	
	public bool OnMessageNotHandled(WebSocket ws, string message)
	{
		return false;
	}
	
	public bool OnError(WebSocket ws, Exception ex)
	{
		return false;
	}

	private static void GetData(JSONClass obj, string key, ref string toFill)
	{
		if (obj.ContainsKey(key))
			toFill = obj[key].Value;
	}
}
