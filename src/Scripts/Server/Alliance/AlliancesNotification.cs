/*
 * Reacts to server pushes on the alliance channel by updating the local player's alliance state,
 * then routes a localized notice through ShowMessage, which picks the screen that is active.
 * Returning true claims the message, so the dispatcher offers it to no later handler.
 */
using SimpleJSON;
using UnityEngine;

public class AlliancesNotification : BaseServerNotification
{
	const string ConfigChannel = "alliance";
	const string AcceptType = "accept";
	const string KickType = "kick";
	const string RankType = "rank";
	const string SettingsType = "settings";

	protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
	{
		if (channel == ConfigChannel && type == AcceptType)
		{
			// Accept replaces the alliance info with the message's data object, while kick clears
			// it and refreshes chat when a chat controller exists.
			PlayerManager.Instance.player.SetAllianceInfo(obj["data"].AsObject);
			ShowMessage(LocalizationManager.Instance.GetText("tid_alliances_changed_accept"));
			return true;
		}
		else if (channel == ConfigChannel && type == KickType)
		{
			PlayerManager.Instance.player.ClearAllianceInfo();
			ShowMessage(LocalizationManager.Instance.GetText("tid_alliances_changed_kicked"));
			
			if (ChatManager.Instance != null && ChatManager.Instance.chatController != null)
				ChatManager.Instance.chatController.Refresh();
			
			return true;
		}
		else if (channel == ConfigChannel && type == RankType)
		{
			// The new rank comes from the "rank" field inside data and is written straight into
			// the cached alliance data.
			int rank = obj["data"].AsObject[RankType].AsInt;
			PlayerManager.Instance.player.allianceData.rank = rank;
			ShowMessage(LocalizationManager.Instance.GetText("tid_alliances_changed_rank"));
			return true;
		}
		else if (channel == ConfigChannel && type == SettingsType)
		{
			ShowMessage(LocalizationManager.Instance.GetText(string.Empty));
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks controllers in a fixed order. The main menu gets the text directly. On the map a
	/// popup is tried, and the text is stored in MESSAGE_TO_SHOW if the popup isn't shown. On the
	/// alliance screen the popup gets the alliance manager's Init as its callback. Otherwise the
	/// text is only stored.
	/// </summary>
	public void ShowMessage(string msg)
	{
		if (MainMenuController.Instance != null)
		{
			MainMenuController.Instance.AllianceInfoChanged(msg);
		}
		else if (SingleMapController.instance != null)
		{
			bool messageShown = PopupManager.Instance.ShowAllianceStateMessage(msg, null, false);
			if (!messageShown)
				GlobalVariables.Map.MESSAGE_TO_SHOW = msg;
		}
		else if (MegaManagerAlliance.Instance != null)
		{
			PopupManager.Instance.ShowAllianceStateMessage(msg, MegaManagerAlliance.Instance.Init, true);
		}
		else
		{
			GlobalVariables.Map.MESSAGE_TO_SHOW = msg;
		}
	}
}
