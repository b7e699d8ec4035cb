/*
 * Claims mailbox messages of type "player" or "alliance" by returning true without reading their
 * payload, and returns false for all other messages.
 */
using UnityEngine;
using SimpleJSON;
using BestHTTP.WebSocket;

public class MailboxServerNotification : BaseServerNotification {

	private const string MailboxChannel = "mailbox";

	private const string PlayerType = "player";

	private const string AllianceType = "alliance";

	public MailboxServerNotification () : base()
	{
	}

	#region implemented abstract members of BaseServerNotification

	protected override bool OnMessageInternal (JSONClass obj, string channel, string type, string data)
	{
		// Channel and type must both match; a mailbox message of any other type is not consumed.
		if(channel == MailboxChannel) {
			if(type == PlayerType || type == AllianceType) {
				return true;
			}
		}
		return false;
	}

	#endregion
	

}
