/*
 * Singleton for PvP backend calls. Generic service calls run as coroutines on ConnectionManager,
 * player state is fetched as a JSON file from the player-states host, and each attack message
 * raises an attack counter that is mirrored onto the main menu when it exists.
 */
using System;
using SimpleJSON;

public class PVPCommunicationManager
{
	/// <summary>
	/// Example: player "p1" and state "base" give "/p1/base.json".
	/// </summary>
	private const string PlayerUrlFormat = "/{0}/{1}.json";

	public static string currentRanking = string.Empty;
	public static string currentRankingAlliances = string.Empty;

	static readonly PVPCommunicationManager _instance = new PVPCommunicationManager();
	int _currentAttacks;

	public static PVPCommunicationManager Instance
	{
		get { return _instance; }
	}

	public void StartCallService(string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback)
	{
		ConnectionManager.Instance.StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, endpoint, method, param, callback, errorCallback));
	}

	public void GetPlayerInfo(string playerId, string state, Action<JSONClass> callback, Action<string> errorCallback)
	{
		// The request is signed with the services salt and its send callback does nothing. On an
		// empty error the text is parsed as a JSON object and passed to callback; otherwise only
		// errorCallback runs.
		HTTPWrapper<EmptyStruct> form = new HTTPWrapper<EmptyStruct>(
			Constants.ServicesSignature,
			"https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.PLAYER_STATES),
			string.Format(PlayerUrlFormat, playerId, state),
			string.Empty,
			ConnectionManager.Instance.StartCoroutine,
			delegate(IFormWrapper f, EmptyStruct data) {},
			delegate(string error, string text, EmptyStruct data)
			{
				if (string.IsNullOrEmpty(error))
				{
					callback(JSON.Parse(text).AsObject);
				}
				else
				{
					errorCallback(error);
				}
			}
		);
		form.Send(new EmptyStruct());
	}

	public void OnAttackMessage(JSONClass data)
	{
		// Each message adds one attack and shows an attack notification only if a notification
		// manager exists.
		SetCurrentAttacks(_currentAttacks + 1);
		if (NotificationManager.Instance != null)
		{
			NotificationManager.Instance.ShowAttackNotification();
		}
	}

	public void ResetCurrentAttacks()
	{
		SetCurrentAttacks(0);
	}

	void SetCurrentAttacks(int attacks)
	{
		// The count is stored even when no main menu exists to show it.
		_currentAttacks = attacks;
		if (MainMenuController.Instance != null)
		{
			MainMenuController.Instance.SetCurrentAttacks(attacks);
		}
	}
}
