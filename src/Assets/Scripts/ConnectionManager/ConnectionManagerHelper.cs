/*
 * Sends game-server requests over HTTP through two interchangeable transports, one built on
 * BestHTTP and one on Unity's WWW, both on top of a shared base. The base builds GET query
 * strings, fills PvP result forms and applies a server's PvP reply to the local player. An owner
 * constructs a helper with a URL lookup, a coroutine starter and a callback for downloaded config.
 * It calls SetUserData before any PvP form is built, because the identity fields are read from
 * that state. A PvP result goes from SendPVPResult to the service, then to OnPvPResultsSent, then
 * to ModifyPlayerStateAfterPVP, and its rewards end up in EndSequenceManager.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player identity set through SetUserData and the three delegates supplied by the owning
/// connection manager, which subclasses use to run coroutines and report config downloads.
/// </summary>
public class ConnectionManagerHelperBase
{
	protected const string UrlStart = "https://";
	protected const string PvPResult = "/pvp/result";

	private readonly Func<ConnectionManager.SERVICE, string> GetUrl;
	/// <summary>
	/// The WWW subclass runs every request enumerator through this delegate, and the BestHTTP
	/// subclass uses it to run CallService for PvP results.
	/// </summary>
	protected readonly Func<IEnumerator, Coroutine> StartCoroutine;
	/// <summary>
	/// Invoked with the config name once each DownloadJSON attempt ends, whether it failed or not.
	/// </summary>
	protected readonly Action<string> JSONDownloaded;

	/// <summary>
	/// Stays null until SetUserData runs; the PvP form builders copy these values as they are into
	/// the "player", "uuid" and "device" fields.
	/// </summary>
	private string uId = null;
	private string deviceId = null;
	private string deviceModel = null;

	public ConnectionManagerHelperBase(Func<ConnectionManager.SERVICE, string> getUrl, Func<IEnumerator, Coroutine> startCoroutine, Action<string> jsonDownloaded)
	{
		GetUrl = getUrl;
		StartCoroutine = startCoroutine;
		JSONDownloaded = jsonDownloaded;
	}

	public void SetUserData(string uId, string deviceId, string deviceModel)
	{
		this.uId = uId;
		this.deviceId = deviceId;
		this.deviceModel = deviceModel;
	}

	/// <summary>
	/// Appends "key=value&amp;" for every entry of objGet, without escaping, and keeps the trailing
	/// ampersand; e.g. url "h/e" with {x:1,y:2} returns "h/e?x=1&amp;y=2&amp;" and sets query to
	/// "?x=1&amp;y=2&amp;". A null objGet gives an empty query and returns the url alone. Callers
	/// sign with the query, not the full URL.
	/// </summary>
	protected string GenerateURLForHTTPGet(string url, JSONClass objGet, out string query, bool skipLoginUrl = false)
	{
		string request = string.Empty;

		if (!string.IsNullOrEmpty(url))
		{
			request += url;
		}

		query = string.Empty;

		if (objGet != null)
		{
			query = query + "?";
			foreach (KeyValuePair<string, JSONNode> argument in objGet)
			{
				query += string.Format("{0}={1}&", argument.Key, argument.Value.Value);
			}
		}

		return request + query;
	}

	/// <summary>
	/// Writes identity, platform, release, defender and result fields into any form wrapper. "data"
	/// carries a JSON object with ts under "s", the enemy level under "l" and the player's total
	/// power. "ranking" is sent only when it is non-empty. The titans are serialized through
	/// CreateTitansArray, which recalculates each titan's power.
	/// </summary>
	protected void SetPvPData(IFormWrapper form, bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		JSONClass dataObj = new JSONClass();
		dataObj["s"] = new JSONData(ts);
		dataObj["l"] = new JSONData(enemyLevel);
		dataObj["total_power"] = new JSONData(PlayerManager.Instance.player.totalPower);

		form.AddField("player", uId);
		form.AddField("uuid", deviceId);
		form.AddField("device", deviceModel);
		form.AddField("platform", "android");
		form.AddField("release", Constants.Release);
		form.AddField("defender", oponent);
		form.AddField("result", win ? "win" : "lose");
		if (!string.IsNullOrEmpty(ranking))
		{
			form.AddField("ranking", ranking);
		}
		form.AddField("data", dataObj.ToString());
		form.AddField("titans", ConnectionManagerHelperBestHTTP.CreateTitansArray(titans).ToString());
		form.AddField("stats", Utils.Titans.GetTitansStats(titans));
	}

	/// <summary>
	/// Fills a PvE event form with the same identity fields plus event id, ts, win/lose, turret
	/// count and remaining time. The titans array goes under the key "titan".
	/// </summary>
	protected void SetPveEventData(WWWFormWrapper form, bool win, int eventId, int destroyedTurrets, float remainingTime, List<GameObject> titans, int ts)
	{
		form.AddField("player", uId);
		form.AddField("uuid", deviceId);
		form.AddField("device", deviceModel);
		form.AddField("platform", "android");
		form.AddField("release", Constants.Release);
		form.AddField("event_id", eventId.ToString());
		form.AddField("ts", ts.ToString());
		form.AddField("result", win ? "win" : "lose");
		form.AddField("destroyed_turrets", destroyedTurrets.ToString());
		form.AddField("remaining_time", remainingTime.ToString());
		form.AddField("titan", ConnectionManagerHelperBestHTTP.CreateTitansArray(titans).ToString());
	}

	protected string GetPvPReusltsUrl()
	{
		return UrlStart + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + PvPResult;
	}

	/// <summary>
	/// A non-empty error is only logged. Otherwise the reply must parse to a JSON object whose
	/// "status" is "success", or nothing happens. The BestHTTP path passes in the text of a reply
	/// it has already checked, and this method parses it again.
	/// </summary>
	protected void OnPvPResultsSent(string error, string text)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError("Sending PVP result: " + error);
		}
		else
		{
			Debug.Log("Send player state sent" + text);
			JSONClass json = JSON.Parse(text).AsObject;
			if (json != null)
			{
				if (json["status"].Value == "success")
				{
					JSONClass dataObj = json["data"].AsObject;
					// These start empty and are filled by ModifyPlayerStateAfterPVP, so their
					// contents are exactly what the reply says was stolen in this battle.
					List<PlayerTitanPart> stolenPiecesList = new List<PlayerTitanPart>();
					Dictionary<Artifact, int> stolenArtifactsDict = new Dictionary<Artifact, int>();
					// Player state is changed and saved here before any reward screen is updated,
					// so it is applied even when neither branch below runs.
					ModifyPlayerStateAfterPVP(dataObj, ref stolenPiecesList, ref stolenArtifactsDict);

					EndSequenceManager endSequenceManager = EndSequenceManager.instance;

					// If an end sequence is showing, the rewards go to it directly. Otherwise they
					// are delivered only when earlier results were stored after a failed send; the
					// stored results are then applied through the static path.
					if (endSequenceManager != null)
					{
						JSONClass jsonStart = dataObj["start"].AsObject;
						// The trophy bet comes from the "player" and "defender" values inside the
						// reply's "start" object.
						GlobalVariables.PvP.TROFIEZ_BET = GameDataManager.Instance.GetTrophies(jsonStart["player"].AsInt, jsonStart["defender"].AsInt);
						endSequenceManager.UpdatePVPRewards(stolenPiecesList, stolenArtifactsDict);
						endSequenceManager.SendPVPCommands(dataObj["id"].Value);
					}
					else if (ConnectionManager.Instance.ArePvPResultsStored())
					{
						// Clearing the flag first means a later reply will not apply the same
						// stored results a second time.
						ConnectionManager.Instance.SetPvPResultsStored(false);

						JSONClass jsonStart = dataObj["start"].AsObject;
						GlobalVariables.PvP.TROFIEZ_BET = GameDataManager.Instance.GetTrophies(jsonStart["player"].AsInt, jsonStart["defender"].AsInt);
						EndSequenceManager.UpdateStatsAndSendPVPRewards(
							dataObj["id"].Value,
							stolenPiecesList,
							stolenArtifactsDict,
							ConnectionManager.Instance.GetPvPResults()
						);
					}
				}
			}
		}
	}

	/// <summary>
	/// Every "stolen" section is optional and skipped when absent. Resources "t" and "u" default to
	/// 0 and are also kept in GlobalVariables.PvP.T and U. Pieces are added in ascending numeric
	/// key order, and artifacts are added by count. Dictionary.Add throws if an artifact is already
	/// in stolenArtifactsDict.
	/// </summary>
	private void ModifyPlayerStateAfterPVP(JSONClass dataObj, ref List<PlayerTitanPart> stolenPiecesList, ref Dictionary<Artifact, int> stolenArtifactsDict)
	{
		Player player = PlayerManager.Instance.player;

		if (dataObj.ContainsKey("stolen"))
		{
			JSONClass stolenObj = dataObj["stolen"].AsObject;
			if (stolenObj.ContainsKey("resources"))
			{
				JSONClass resources = stolenObj["resources"].AsObject;
				string origin = "pvp";
				GlobalVariables.PvP.T = resources.ContainsKey("t") ? resources["t"].AsInt : 0;
				GlobalVariables.PvP.U = resources.ContainsKey("u") ? resources["u"].AsInt : 0;
				player.AddResources(GlobalVariables.PvP.T, GlobalVariables.PvP.U, origin: origin, origin_attr: origin);
			}
			if (stolenObj.ContainsKey("pieces"))
			{
				JSONClass pieces = stolenObj["pieces"].AsObject;
				bool somethingUnlocked = false;
				List<int> keys = new List<int>();

				foreach (KeyValuePair<string, JSONNode> kvp in stolenObj["pieces"].AsObject) {
					// int.Parse throws on a key that is not numeric.
					keys.Add(int.Parse(kvp.Key));
				}

				// The sort is numeric, not string order: keys "10" and "2" become 2 then 10, while
				// string order would put "10" first.
				keys.Sort();
				foreach (var key in keys)
				{
					JSONClass pieceJson = stolenObj["pieces"].AsObject[key.ToString()].AsObject;
					PlayerTitanPart playerTitanPart = new PlayerTitanPart(pieceJson);
					playerTitanPart.SetStats();
					stolenPiecesList.Add(playerTitanPart);
					player.AddTitanPart(playerTitanPart, ref somethingUnlocked);
				}
			}
			if (stolenObj.ContainsKey("artifacts"))
			{
				foreach (KeyValuePair<string, JSONNode> kvp in stolenObj["artifacts"].AsObject)
				{
					Artifact artifact = Artifact.GetArtifactBasedOnString(kvp.Key);
					// The artifact count is parsed from the value's text, so a non-numeric count
					// throws.
					int artifactCount = int.Parse(kvp.Value.Value);
					stolenArtifactsDict.Add(artifact, artifactCount);
					player.AddArtifact(artifact, artifactCount);
				}
			}
		}

		// "xp" and "trophies" are read without checking that they exist. A missing node gives
		// AsInt's fallback value instead of an error.
		GlobalVariables.Statistics.XP_EARNED = dataObj["xp"].AsInt;

		// Only the trophy count for PVPCommunicationManager.currentRanking is taken from the
		// reply's per-ranking trophies object.
		player.trophies = dataObj["trophies"].AsObject[PVPCommunicationManager.currentRanking].AsInt;
		// Add free forges from pvp
		if (GlobalVariables.PvP.HAS_WON_LAST_BATTLE)
		{
			// Forge rewards are looked up from the trophy count just set above, so this step must
			// come after that assignment.
			var forge = PlayerManager.Instance.player.forge;
			Dictionary<int, int> pvpForgeRewards = PlayerManager.Instance.player.GetPvpForgeRewards(PlayerManager.Instance.player.trophies);
			foreach (var pvpForgeReward in pvpForgeRewards)
			{
				forge.AddFree(pvpForgeReward.Key, pvpForgeReward.Value);
			}
		}

		// Saving once, after every change, stores resources, pieces, artifacts, trophies and free
		// forges together.
		player.SaveData();
	}
}

/// <summary>
/// BestHTTP transport. Each request carries a "Signature" header computed by
/// Utils.GenerateRequestSignature from the salt, the method, the endpoint, the query and the body
/// text.
/// </summary>
public class ConnectionManagerHelperBestHTTP : ConnectionManagerHelperBase, IConnectionManagerHelper
{
	/// <summary>
	/// Only status codes of 500 or above count as failures; a 4xx response goes down the success
	/// path.
	/// </summary>
	private const int ErrorFromStatusCode = 500;
	private const string Slash = "/";

	public ConnectionManagerHelperBestHTTP(Func<ConnectionManager.SERVICE, string> getUrl, Func<IEnumerator, Coroutine> startCoroutine, Action<string> jsonDownloaded) : base(getUrl, startCoroutine, jsonDownloaded)
	{
	}

	/// <summary>
	/// The returned handler has three outcomes. If the request state is Error or the status is at
	/// least 500, errorCallback gets the exception message and stack, else the response message,
	/// else "No Exception". Otherwise a non-null successCallback gets the raw text. If there is
	/// none and useAnotherCallback is set, the reply is parsed as JSON and only "status":"success"
	/// reaches anotherSuccessCallback. Because successCallback wins, CallService passes null for
	/// it.
	/// </summary>
	private BestHTTP.OnRequestFinishedDelegate GeneratePostGetCallback(string finalUrl, Action<string> successCallback, Action<JSONClass> anotherSuccessCallback, Action<string> errorCallback, bool useAnotherCallback = false, string statusString ="")
	{
		BestHTTP.OnRequestFinishedDelegate EmptyOnRequestFinish = delegate (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
		{
			if (req.State == BestHTTP.HTTPRequestStates.Error || (resp != null && resp.StatusCode >= ErrorFromStatusCode))
			{
				string errorStr = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : (resp != null && resp.Message != null ? resp.Message : "No Exception"));

				if (errorCallback != null)
				{
					errorCallback(errorStr);
				}
			}
			else if (successCallback != null)
			{
				successCallback(resp != null ? resp.DataAsText : string.Empty);
			}
			else if (useAnotherCallback)
			{
				Debug.LogFormat("<color=yellow>{0}</color>", finalUrl);
				JSONClass json = resp != null ? JSON.Parse(resp.DataAsText).AsObject : null;
				if (json != null && json["status"].Value == "success")
				{
					if (anotherSuccessCallback != null)
					{
						anotherSuccessCallback(json);
					}
				}
				else if (errorCallback != null)
				{
					// When the reply does not parse, errorCallback receives an empty string rather
					// than the raw text.
					errorCallback(json != null ? json.ToString() : string.Empty);
				}
			}
		};

		return EmptyOnRequestFinish;
	}

	/// <summary>
	/// Sends a GET request with objGet as its query. It signs with method "GET", the bare endpoint
	/// and the unescaped query from GenerateURLForHTTPGet, and returns the raw response text to
	/// successCallback.
	/// </summary>
	public void HTTPRequest(string salt, string url, string endpoint, JSONClass objGet, JSONClass objPost, Action<string> successCallback, Action<string> errorCallback, bool skipLoginUrl = false)
	{
		string query;
		string finalUrl = GenerateURLForHTTPGet(url + endpoint, objGet, out query, skipLoginUrl);

		BestHTTP.HTTPRequest www = new BestHTTP.HTTPRequest(new Uri(finalUrl), GeneratePostGetCallback(finalUrl, successCallback, null, errorCallback, false, "GET"));
		string signature = Utils.GenerateRequestSignature(salt, "GET", endpoint, query, null, true);
		www.AddHeader("Signature", signature);
		www.Send();
	}

	/// <summary>
	/// Sends a POST request with objGet in the URL and objPost as form fields. The signature covers
	/// the endpoint, the query and the encoded form body.
	/// </summary>
	public void HTTPPostRequest(string salt, string url, string endpoint, JSONClass objGet, JSONClass objPost, bool encode, Action<string> successCallback, Action<string> errorCallback)
	{
		// Generate url for hash
		string query;
		string finalUrl = GenerateURLForHTTPGet(url + endpoint, objGet, out query, true);

		// Generate BestHTTP Request
		BestHTTP.HTTPRequest www = new BestHTTP.HTTPRequest(new Uri(finalUrl), BestHTTP.HTTPMethods.Post, GeneratePostGetCallback(finalUrl, successCallback, null, errorCallback, false, "POST"));

		// Add Fields to the request
		if (objPost != null)
		{
			foreach (KeyValuePair<string, JSONNode> kvp in objPost)
			{
				// A field is added only when its key, its node and its string value are all
				// non-null; the others are logged and left out.
				if (kvp.Key == null)
				{
					Debug.Log("key null");
				}
				else if (kvp.Value == null)
				{
					Debug.Log("key null");
				}
				else if (kvp.Value.Value == null)
				{
					Debug.Log("Null argument value:" + kvp.Key + ": " + (string)kvp.Value);
				}
				else
				{
					// With encode set, each value is URL-escaped before BestHTTP builds the form.
					www.AddField(kvp.Key, encode ? WWW.EscapeURL(kvp.Value.Value) : kvp.Value.Value);
				}
			}
		}

		//Encode the body as utf8 string
		string body = string.Empty;
		// The body is read back from the form the request will send, so the signature is computed
		// over the posted data. It stays empty when no form is returned.
		BestHTTP.Forms.HTTPFormBase bodyForm = www.SelectFormImplementation();
		if (bodyForm != null)
		{
			body = System.Text.Encoding.UTF8.GetString(bodyForm.GetData());
		}

		// Add signature
		string signature = Utils.GenerateRequestSignature(salt, "POST", endpoint, query, body, true);
		www.AddHeader("Signature", signature);

		// Send
		www.Send();
	}

	public IEnumerator CallService(string salt, string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback, ConnectionManager.SERVICE service = ConnectionManager.SERVICE.GAME)
	{
		string url = UrlStart + ConnectionManager.Instance.GetUrl(service);
		if (!endpoint.StartsWith(Slash) && !url.EndsWith(Slash))
		{
			endpoint = Slash + endpoint;
		}
		url += endpoint;

		string query = string.Empty;

		BestHTTP.HTTPRequest www = null;
		if (param != null)
		{
			// Parameters are joined unescaped and the trailing "&" is dropped: {a:1,b:2} gives
			// "?a=1&b=2". An empty dictionary adds nothing to the URL.
			if (method == "GET")
			{
				string endstr = string.Empty;
				foreach (KeyValuePair<string, string> kvp in param)
				{
					endstr += kvp.Key + "=" + kvp.Value + "&";
				}

				if (param.Count > 0)
				{
					endstr = "?" + endstr.Remove(endstr.Length - 1);
				}
				query = endstr;

				url += endstr;

				www = new BestHTTP.HTTPRequest(new Uri(url), GeneratePostGetCallback(url, null, callback, errorCallback, true, method));

				// The signed query is taken back from the Uri in escaped form, so a space in a
				// value is signed as %20. With no parameters it becomes "?".
				query = "?" + www.Uri.GetComponents(UriComponents.Query, UriFormat.UriEscaped);
			}
			else
			{
				// Any method other than "GET" or "POST" is sent as PUT, with the parameters as
				// form fields.
				www = new BestHTTP.HTTPRequest(new Uri(url), (method == "POST") ? BestHTTP.HTTPMethods.Post : BestHTTP.HTTPMethods.Put, GeneratePostGetCallback(url, null, callback, errorCallback, true, method));
				foreach (KeyValuePair<string, string> kvp in param)
				{
					www.AddField(kvp.Key, kvp.Value);
				}
			}
		}
		else
		{
			// With a null param the request is always a GET, but the signature still uses the
			// method string that was passed in.
			www = new BestHTTP.HTTPRequest(new Uri(url), GeneratePostGetCallback(url, null, callback, errorCallback, true, "GET"));
		}

		//Encode the body as utf8 string
		string body = string.Empty;
		BestHTTP.Forms.HTTPFormBase formImpl = www.SelectFormImplementation();
		if (formImpl != null)
		{
			body = System.Text.Encoding.UTF8.GetString(formImpl.GetData());
		}

		// Signed without the trailing true argument that HTTPRequest and HTTPPostRequest pass.
		string signature = Utils.GenerateRequestSignature(salt, method, endpoint, query, body);
		www.AddHeader("Signature", signature);
		Debug.Log(www.Uri.AbsoluteUri);
        
		www.Send();
		yield return null;
	}

	/// <summary>
	/// Logs only. Response details are not included, only the request exception, the config name
	/// and the URI.
	/// </summary>
	private static void PrintJsonError(BestHTTP.HTTPRequest req, string json)
	{
		string errorStr = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
		Debug.Log("Not found without extension " + json + "  " + errorStr + " " + req.Uri);
	}

	/// <summary>
	/// Fetches a config file by hash. When the reply parses to a JSON object, the hash is stored in
	/// PlayerPrefs under the config name and the text is written to disk. JSONDownloaded is invoked
	/// on every path, including request errors and unparsable replies.
	/// </summary>
	public void DownloadJSON(string json, string hash, string configExtension)
	{
		BestHTTP.HTTPRequest www = new BestHTTP.HTTPRequest(new Uri(string.Format(ConnectionManagerUtils.SecondaryJsonUriFormat, hash)), delegate(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
		{
			if (req.State == BestHTTP.HTTPRequestStates.Error || resp == null)
			{
				PrintJsonError(req, json);
				JSONDownloaded(json);
			}
			else
			{
				string res = resp.DataAsText;
				var obj = JSON.Parse(res);
				if (obj != null && obj.AsObject != null)
				{
					PlayerPrefs.SetString(json, hash);
					ConnectionManagerUtils.SaveJSON(json, res);
				}

				JSONDownloaded(json);
			}
		});
		www.UseAlternateSSL = true;
		www.Send();
	}

	/// <summary>
	/// Builds one JSON object per titan, in list order. An empty list gives an empty array, and a
	/// null list throws.
	/// </summary>
	public static JSONArray CreateTitansArray(List<GameObject> titans)
	{
		JSONArray titansArray = new JSONArray();
		var tempLocalList = titans;
		for (int i = 0, length = tempLocalList.Count; i < length; i++)
		{
			titansArray.Add(GetJsonFromTitan(tempLocalList[i]));
		}
		return titansArray;
    }

	/// <summary>
	/// The titan must carry an ObjectID component. CalculatePower runs before withPilotPower is
	/// read, so the power sent reflects the titan's current state. Medals and power are written as
	/// strings, and the class name is lowercased.
	/// </summary>
	public static JSONClass GetJsonFromTitan(GameObject titan)
	{
		Titan titanObj = titan.GetComponent<ObjectID>().titanClass;
		JSONClass thisTitan = new JSONClass();
		thisTitan["id"] = titanObj.uid;
		thisTitan["class"] = titanObj.titanClass.ToString().ToLower();
		thisTitan["pilot"] = titanObj.pilot.name;
		thisTitan["medals"] = titanObj.pilot.medals.ToString();
		titanObj.CalculatePower();
		thisTitan["power"] = titanObj.withPilotPower.ToString();

        return thisTitan;
    }

	/// <summary>
	/// Sends the PvP result through CallService as a POST to "/pvp/result" with nonce "-1" in the
	/// common fields. On failure the result is stored in ConnectionManager before OnPvPResultsSent
	/// logs the error, which enables the stored-results branch there later. On success the
	/// validated JSON is passed back as text.
	/// </summary>
	public void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel, JSONArray titansArray = null)
	{
		var nonce = "-1";
		ObmelorDictionary<string, string> requestData = Utils.CreateCommonDictionary(nonce);

		requestData.Add("defender", oponent);
		requestData.Add("result", win ? "win" : "lose");
		if (!string.IsNullOrEmpty(ranking))
		{
			requestData.Add("ranking", ranking);
		}

		JSONClass dataObj = new JSONClass();
		dataObj.Add("s", new JSONData(ts));
		dataObj.Add("l", new JSONData(enemyLevel));
		dataObj.Add("total_power", new JSONData(PlayerManager.Instance.player.totalPower));
		requestData.Add("data", dataObj.ToString());

		// A precomputed array takes precedence. The titans list is still needed for "stats" and
		// for storing the result on failure.
		var titansArrayCopy = titansArray ?? CreateTitansArray(titans); // array of json data

		requestData.Add("titans", titansArrayCopy.ToString());
		requestData.Add("stats", Utils.Titans.GetTitansStats(titans));

		StartCoroutine(CallService(
			Constants.ServicesSignature,
			PvPResult,
			"POST",
            requestData,
			(json) => {
				OnPvPResultsSent(string.Empty, json.ToString());
			},
			(errorStr) => {
				ConnectionManager.Instance.StorePvPResults(win, oponent, titans, ranking, ts, enemyLevel);
				OnPvPResultsSent(errorStr, string.Empty);
			}
		));
	}
}

public class ConnectionManagerHelperWWW : ConnectionManagerHelperBase, IConnectionManagerHelper
{
	public ConnectionManagerHelperWWW(Func<ConnectionManager.SERVICE, string> getUrl, Func<IEnumerator, Coroutine> startCoroutine, Action<string> jsonDownloaded) : base(getUrl, startCoroutine, jsonDownloaded)
	{
	}

	public void HTTPRequest(string salt, string url, string endpoint, JSONClass objGet, JSONClass objPost, Action<string> succesCallback, Action<string> errorCallback, bool skipLoginUrl = false)
	{
		StartCoroutine(HTTPRequestPure(url, endpoint, objGet, objPost, succesCallback, errorCallback, skipLoginUrl));
	}

	/// <summary>
	/// Sends a GET to url + endpoint with objGet as its query. On success the raw text goes to
	/// succesCallback; failures are logged with the URL.
	/// </summary>
	private IEnumerator HTTPRequestPure(string url, string endpoint, JSONClass objGet, JSONClass objPost, Action<string> succesCallback, Action<string> errorCallback, bool skipLoginUrl = false)
	{
		string query;
		string finalUrl = GenerateURLForHTTPGet(url + endpoint, objGet, out query, skipLoginUrl);

		WWW www = new WWW(finalUrl);

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(string.Format("HTTPRequest failed: {0} {1}", finalUrl, www.error));

			if (errorCallback != null)
			{
				errorCallback(www.error);
			}
		}
		else if (succesCallback != null)
		{
			succesCallback(www.text);
		}
	}

	public void HTTPPostRequest(string salt, string url, string endpoint, JSONClass objGet, JSONClass objPost, bool encode, Action<string> successCallback, Action<string> errorCallback)
	{
		StartCoroutine(HTTPPostRequestPure(salt, url + endpoint, objGet, objPost, encode, successCallback, errorCallback));
	}

	/// <summary>
	/// The url parameter already includes the endpoint. When objPost is null the request goes out
	/// as a plain GET with no form.
	/// </summary>
	private IEnumerator HTTPPostRequestPure(string salt, string url, JSONClass objGet, JSONClass objPost, bool encode, Action<string> successCallback, Action<string> errorCallback)
	{
		string query;
		string finalUrl = GenerateURLForHTTPGet(url, objGet, out query, true);
		WWWForm form = new WWWForm();
		WWW www;

		if (objPost != null)
		{
			foreach (KeyValuePair<string, JSONNode> kvp in objPost)
			{
				// Null keys and null nodes are skipped without logging, unlike the BestHTTP
				// version.
				if (kvp.Key == null)
				{
					continue;
				}

				if (kvp.Value == null)
				{
					continue;
				}

				form.AddField(kvp.Key, encode ? WWW.EscapeURL(kvp.Value.Value) : kvp.Value.Value);
			}

			www = new WWW(finalUrl, form);
		}
		else
		{
			www = new WWW(finalUrl);
		}

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(string.Format("HTTPRequest failed: {0} {1}", finalUrl, www.error));

			if (errorCallback != null)
			{
				errorCallback(www.error);
			}
		}
		else if (successCallback != null)
		{
			successCallback(www.text);
		}
	}

	public IEnumerator CallService(string salt, string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback, ConnectionManager.SERVICE service = ConnectionManager.SERVICE.GAME)
	{
		// A "/" is always inserted between the host and the endpoint.
		string url = UrlStart + ConnectionManager.Instance.GetUrl(service) + "/" + endpoint;

		WWW www = null;
		if (param != null)
		{
			if (method == "GET")
			{
				string endstr = string.Empty;
				foreach (KeyValuePair<string, string> kvp in param)
				{
					endstr += kvp.Key + "=" + kvp.Value + "&";
				}

				if (param.Count > 0)
				{
					endstr = "?" + endstr.Remove(endstr.Length - 1);
				}

				// Only spaces are escaped here: the value "a b" becomes "a%20b". Other characters
				// pass through unchanged.
				endstr = endstr.Replace(" ", "%20");
				url = UrlStart + ConnectionManager.Instance.GetUrl(service) + "/" + endpoint + endstr;
				www = new WWW(url);

				Debug.Log(url);
			}
			else
			{
				WWWForm form = new WWWForm();

				foreach (KeyValuePair<string, string> kvp in param)
				{
					// Form values are always URL-escaped in this transport, whatever the method.
					form.AddField(kvp.Key, WWW.EscapeURL(kvp.Value));
				}

				// A WWW object created with a form is sent as a POST, so a "PUT" method is also
				// posted.
				www = new WWW(url, form);
			}
		}
		else
		{
			www = new WWW(url);
		}


		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			if (errorCallback != null)
			{
				errorCallback(www.error);
			}
		}
		else
		{
			// Success requires a JSON object whose "status" is "success". Any other reply goes to
			// errorCallback as its JSON text, or as an empty string if it does not parse.
			JSONClass json = JSON.Parse(www.text).AsObject;
			if (json != null && json["status"].Value == "success")
			{
				if (callback != null)
				{
					callback(json);
				}
			}
			else if (errorCallback != null)
			{
				errorCallback(json != null ? json.ToString() : string.Empty);
			}
		}
	}

	public void DownloadJSON(string json, string hash, string configExtension)
	{
		StartCoroutine(DownloadJSONPure(json, hash, configExtension));
	}

	/// <summary>
	/// Follows the same rules as the BestHTTP DownloadJSON: the file is saved only when it parses
	/// to an object, and JSONDownloaded is called on both the error and success paths.
	/// </summary>
	private IEnumerator DownloadJSONPure(string json, string hash, string configExtension)
	{
		WWW www = new WWW(string.Format(ConnectionManagerUtils.SecondaryJsonUriFormat, hash));
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			JSONDownloaded(json);

			yield break;
		}

		string res = www.text;
		JSONNode obj = JSON.Parse(res);

		if (obj != null && obj.AsObject != null)
		{
			PlayerPrefs.SetString(json, hash);
			ConnectionManagerUtils.SaveJSON(json, res);
		}

		JSONDownloaded(json);
	}

	public void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel, JSONArray titansArray = null)
	{
		StartCoroutine(SendPVPResultPure(win, oponent, titans, ranking, ts, enemyLevel));
	}

	/// <summary>
	/// Builds the form through SetPvPData and posts it to GetPvPReusltsUrl. Both error and text go
	/// to OnPvPResultsSent. The titans array is always built from the list, and a failed send is
	/// not stored in ConnectionManager.
	/// </summary>
	public IEnumerator SendPVPResultPure(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		WWWForm form = new WWWForm();
		SetPvPData(new WWWFormWrapper(form), win, oponent, titans, ranking, ts, enemyLevel);

		string url = GetPvPReusltsUrl();

		Debug.Log(string.Format("Sending PVP result ... {0} with ranking: {1}", url, ranking));

		WWW www = new WWW(url, form);

		yield return www;

		OnPvPResultsSent(www.error, www.text);
	}
}
