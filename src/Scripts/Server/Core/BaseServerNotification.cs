/*
 * Base for the per-channel handlers. OnMessage stores the latest channel, type and data in fields
 * and delegates to the overridable OnMessageInternal. When a subclass sets showPopup and the
 * message was handled, it shows an alert listing those three values. A handler that overrides
 * neither hook ignores every message and every socket open.
 */
using BestHTTP.WebSocket;
using SimpleJSON;

public interface IServerNotificationHandler
{
	bool OnMessage(JSONClass obj, string channel, string type, string data);
	void OnOpen(WebSocket ws);
}

public class BaseServerNotification : IServerNotificationHandler
{
	const int ToVerify = 8;

	const string PopUpTitle = "Notification from server...";
	const string PopUpDescriptionFormat = "Channel: {0} Type: {1} Data: {2}";

	protected bool showPopup = false;

	protected string channel = string.Empty;
	protected string type = string.Empty;
	protected string data = string.Empty;

	public bool OnMessage(JSONClass obj, string channel, string type, string data)
	{
		this.channel = channel;
		this.type = type;
		this.data = data;

		bool handled = OnMessageInternal(obj, channel, type, data);

		if (handled && showPopup)
		{
			string description = string.Format(PopUpDescriptionFormat, channel, type, data);
			PopupManager.Instance.ShowAlertPopup(PopUpTitle, description, null);
		}

		return handled;
	}

	protected virtual bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
	{
		return false;
	}

    public virtual void OnOpen(WebSocket ws)
    {        
    }
}
