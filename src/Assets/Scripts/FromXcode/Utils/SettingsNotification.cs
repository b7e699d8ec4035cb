/*
 * Consumes the "settings"/"login" message and spreads its payload across managers: offers, PvP
 * ranking strings, tournament rewards, trophies and alliance info. The player's offers are
 * reloaded only when a player exists. Alliance data goes to MegaManager for delayed use when no
 * player is loaded yet, and otherwise straight to the player. When the socket opens, the class
 * sends a time request through CommandManager.
 */
using UnityEngine;
using SimpleJSON;
using BestHTTP.WebSocket;

public class SettingsNotification : BaseServerNotification {

	private const string ConfigChannel = "settings";

    private const string LoginType = "login";

	public SettingsNotification () : base()
	{
	}

	#region implemented abstract members of BaseServerNotification

	protected override bool OnMessageInternal (JSONClass obj, string channel, string type, string data)
	{
		if(channel == ConfigChannel && type == LoginType) {
			JSONClass dataObject = obj["data"].AsObject;
			// Offers are stored on ConnectionManager first, so LoadOffers reads them from there
			// when it runs.
			ConnectionManager.Instance.offers = dataObject["offers"].AsObject;
			if(PlayerManager.Instance != null && PlayerManager.Instance.player != null) {
				PlayerManager.Instance.player.LoadOffers();
			}

			JSONClass rankings = dataObject["rankings"].AsObject;
			// Both rankings are kept as raw strings from the payload's "rankings" object.
			PVPCommunicationManager.currentRanking = rankings["ranking"].Value;
			PVPCommunicationManager.currentRankingAlliances = rankings["alliance_ranking"].Value;
			GameDataManager.Instance.LoadTournamentRewards();

			PlayerManager.Instance.player.trophies = dataObject["trophies"].AsInt;

			if(dataObject.ContainsKey("alliance")) {
				// The alliance object is stored for later when no player exists yet, so it is not
				// lost before login finishes.
				if(PlayerManager.Instance == null || PlayerManager.Instance.player == null) {
					MegaManager.Instance.DelayedAllianceSet(dataObject["alliance"].AsObject);
				}
				else {
					PlayerManager.Instance.player.SetAllianceInfo(dataObject["alliance"].AsObject);
				}
				// The main menu is told about the alliance change only if its controller instance
				// exists.
				if(MainMenuController.Instance != null) {
					MainMenuController.Instance.AllianceInfoChanged(null);
				}
			}

			return true;
		}
		return false;
	}

    public override void OnOpen(WebSocket ws)
    {
        CommandManager.Instance.SendTimeRequest();
    }

	#endregion
	

}
