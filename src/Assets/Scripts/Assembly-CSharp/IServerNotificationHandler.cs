/*
 * Handles server notifications as parsed JSON plus channel, type and data strings, returning a
 * bool, and is told when a socket opens.
 */
using BestHTTP.WebSocket;
using SimpleJSON;

public interface IServerNotificationHandler
{
	bool OnMessage(JSONClass obj, string channel, string type, string data);

	void OnOpen(WebSocket ws);
}
