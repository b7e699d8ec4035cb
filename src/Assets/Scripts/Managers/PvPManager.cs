/*
 * Holds PvP setup and result values, and runs the opponent search behind the PvP panel. Open or
 * Refresh starts SearchOponents, which shows the waiting panel and asks the game service for
 * opponents. OnHTTPResultRank reads ranking, trophies and the opponent list, then sends one
 * player-states request per opponent, carrying the shared values along. OnHTTPResultPlayer counts
 * replies down in _opponentsCount and fills oponentColonies as they arrive. At zero, OnSearchDone
 * swaps the waiting panel for the connected one. Failures route through HandleError, whose popup
 * lets the user retry or close.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain value holder; each constructor copies its arguments into the matching public fields.
/// </summary>
public class PVPStartData
{
	public int maxTitans;
	public int time;
	public int xp;
	public float dmgMultiplier;

	public PVPStartData(int aMaxTitans, int aTime, int aXp, float aDmgMultiplier)
	{
		maxTitans = aMaxTitans;
		time = aTime;
		xp = aXp;
		dmgMultiplier = aDmgMultiplier;
	}
}

public class PVPEndData
{
	public int t_base;
	public int u_base;
	public float t;
	public float u;
	public int artifacts;
	public int pieces;

	/// <summary>
	/// Argument order differs from field order: the float for t comes second, before uBase.
	/// </summary>
	public PVPEndData(int tBase, float aT, int uBase, float aU, int aArtifacts, int aPieces)
	{
		t_base = tBase;
		u_base = uBase;
		t = aT;
		u = aU;
		artifacts = aArtifacts;
		pieces = aPieces;
	}
}

public class TrophiesData
{
	public int win;
	public int lose;

	public TrophiesData(int aWin, int aLose)
	{
		win = aWin;
		lose = aLose;
	}
}

public class PVPManager : BaseClosablePopup
{
	private const string PingUrl = "tw-ping.garnefen.net";
	private const string RankUrlFormat = "/pvp/opponents";
	private const string PlayerUrlFormat = "/{0}/{1}.json";
	
	public Text lblMyTrofiez;

	public GameObject pvpPanel;
	public PVPOponentColony[] oponentColonies;
	public GameObject connectedPanel;
	public GameObject panelWaiting;
	public GameObject btnPVP;

	/// <summary>
	/// Enumerator started by Open or Refresh; kept so ClosePressed can stop it while a search is
	/// pending.
	/// </summary>
	private IEnumerator _coroutine;
	private bool _lookingForOpponents;

	private int _currentColonyId;
	private int _opponentsCount;

	private struct PlayerPvPData
	{
		public JSONClass opponent;
		public int trophies;
		public string ranking;
	}

	/// <summary>
	/// Acts only while the PvP panel is active. The popup text comes from fixed keys whatever error
	/// is passed, and the user's choice goes to ErrorHandled.
	/// </summary>
	public void HandleError(string error)
	{
		if (!pvpPanel.gameObject.activeSelf)
		{
			return;
		}
		
		_lookingForOpponents = false;

		string title = LocalizationManager.Instance.GetText("tid_pvp_error_searching_title");
		string desc = LocalizationManager.Instance.GetText("tid_pvp_error_searching_desc");
		string c1 = LocalizationManager.Instance.GetText("tid_pvp_error_searching_c1");
		string c2 = LocalizationManager.Instance.GetText("tid_pvp_error_searching_c2");

		PopupManager.Instance.ShowPopupChoice(title, desc, c1, c2, ErrorHandled);
	}

	/// <summary>
	/// Returns false when the panel is hidden, telling the caller the close was not handled here.
	/// </summary>
	public override bool ClosePressedHandler()
	{
		if (!pvpPanel.gameObject.activeSelf)
			return false;
		
		ClosePressed();
		return true;
	}

	/// <summary>
	/// The first choice retries by reopening the panel and searching again; the second closes it.
	/// </summary>
	public void ErrorHandled(bool res)
	{
		if (res)
		{
			Open();
		}
		else
		{
			ClosePressed();
		}
	}

	public bool IsValid(string emailaddress)
	{
		// Matches strings made only of ASCII letters, digits, whitespace and commas, including the
		// empty string. "ab 1,2" passes and "a@b" fails.
		var mPattern = new Regex("^[a-zA-Z0-9\\s,]*$");
		return mPattern.IsMatch(emailaddress);
	}

	private void OnSearchDone(bool oponentsFound)
	{
		if (oponentsFound)
		{
			// The PvP context tutorial starts when opponents are found and its lowercased name is
			// not yet in the player's contextTutorials.
			if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.PVP.ToString().ToLower()))
			{
				TutorialManager.instance.StartContextTutorial(ContextTutorials.PVP);
			}
		}

		connectedPanel.gameObject.SetActive(true);
		panelWaiting.gameObject.SetActive(false);
	}

	private static void OnHTTPInit(IFormWrapper form, EmptyHTTPData data)
	{
	}
	
	private void OnHTTPResultRank(string error, string text, EmptyHTTPData data)
	{
		if (!String.IsNullOrEmpty(error))
		{
			HandleError("pvp_error_connecting");
			return;
		}
		
		JSONClass response = JSON.Parse(text).AsObject;
		
		if (response != null && response["status"].Value == "success")
		{
			_lookingForOpponents = false;

			string ranking = response["data"].AsObject["ranking"].Value;
			int trophies = response["data"].AsObject["trophies"].AsInt;

			JSONArray opponentsArray = response["data"].AsObject["opponents"].AsArray;

			// _opponentsCount counts outstanding player requests. With no opponents the search
			// ends at once and no request is sent.
			int len = _opponentsCount = opponentsArray.Count;

			if (len > 0)
			{
				_currentColonyId = 0;
			}
			else
			{
				OnSearchDone(false);
			}
			
			foreach (JSONNode opponentNode in opponentsArray)
			{
				JSONClass opponent = opponentNode.AsObject;

				// Each opponent's state is fetched from the player-states service at
				// /player/state.json. The shared ranking and trophies travel in the request data
				// to OnHTTPResultPlayer.
				string endpoint = string.Format(PlayerUrlFormat, opponent["player"].Value, opponent["state"].Value);

				HTTPWrapper<PlayerPvPData> form = new HTTPWrapper<PlayerPvPData>(
					Constants.ServicesSignature,
					"https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.PLAYER_STATES),
					endpoint,
					string.Empty,
					this.StartCoroutine,
					OnHTTPInit,
					OnHTTPResultPlayer
				);
				form.Send(new PlayerPvPData {opponent = opponent, ranking = ranking, trophies = trophies});
			}
		}
		else
		{
			HandleError("pvp_error_parsing_data");
		}
	}

	private static void OnHTTPInit(IFormWrapper form, PlayerPvPData data)
	{
	}

	private void OnHTTPResultPlayer(string error, string text, PlayerPvPData data)
	{
		// The count drops before the error check, so failed requests still count toward
		// completion. With 3 opponents and one failure, colonies 0 and 1 are filled and
		// OnSearchDone(true) runs after the third reply.
		--_opponentsCount;
		
		if (!String.IsNullOrEmpty(error))
		{
			HandleError("pvp_error_getting_user_data");
		}
		else
		{
			JSONClass response = JSON.Parse(text).AsObject;
			
			if (response == null)
			{
				HandleError("pvp_error_parsing_user_data");
			}
			else
			{
			   // Colonies are filled in the order replies arrive, not in opponent order.
			   oponentColonies[_currentColonyId++].Init(response, data.opponent, data.ranking, data.trophies);
			}
		}
		
		if (_opponentsCount <= 0)
		{
			OnSearchDone(true);
		}
	}
	
	public IEnumerator SearchOponents()
	{
		panelWaiting.gameObject.SetActive(true);
		_lookingForOpponents = true;

		connectedPanel.gameObject.SetActive(false);

		// Each search gets a new random seed taken from the current timestamp.
		GlobalVariables.PvP.RANDOM_SEED = Utils.GetTimestamp();

		string url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME);
		string endpoint = RankUrlFormat;
		// The query is ranking=m followed directly by the common params.
		string query = string.Format("?ranking=m{0}", ConnectionManager.Instance.GetCommonParams());
		
		HTTPWrapper<EmptyHTTPData> connectionForm = new HTTPWrapper<EmptyHTTPData>(
			Constants.ServicesSignature,
			url,
			endpoint,
			query,
			this.StartCoroutine,
			OnHTTPInit,
			OnHTTPResultRank
		);
		connectionForm.Send(new EmptyHTTPData());
		
		// The request runs through the wrapper's own coroutine; this one only yields once and
		// ends.
		yield return null;
	}
	
	public void PreOpen()
	{
		pvpPanel.gameObject.SetActive(false);
	}

	public void Open()
	{
		MegaManager.Instance.topBar.HideSimpleInfo();

		lblMyTrofiez.text = PlayerManager.Instance.player.trophies.ToString("n0");

		pvpPanel.gameObject.SetActive(true);
		_coroutine = SearchOponents();
		StartCoroutine(_coroutine);
	}

	public void Refresh()
	{
		_coroutine = SearchOponents();
		StartCoroutine(_coroutine);
	}

	public void ClosePressed()
	{
		pvpPanel.gameObject.SetActive(false);
		
		// The search enumerator is stopped only if no opponent list has arrived yet.
		if (_lookingForOpponents)
		{
			StopCoroutine(_coroutine);
			_lookingForOpponents = false;
		}
		
		MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_battle_type"));
	}

	private void OnDestroy()
	{
		pvpPanel = null;
		connectedPanel = null;
		panelWaiting = null;
		btnPVP = null;
		
		_coroutine = null;

		CleanUpUtils.CleanUp(ref oponentColonies);
	}
}
