/*
 * Network helper contract covering user identity setup, service calls, GET and POST HTTP requests,
 * JSON download and PvP result reporting. Results come back through success and error callbacks,
 * with JSON for service calls and strings for HTTP requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public interface IConnectionManagerHelper
{
	void SetUserData(string uId, string deviceId, string deviceModel);

	/// <summary>
	/// Returns an IEnumerator, so it runs as a Unity coroutine; the outcome reaches callback or
	/// errorCallback instead of a return value, and service defaults to GAME.
	/// </summary>
	IEnumerator CallService(string salt, string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback, ConnectionManager.SERVICE service = ConnectionManager.SERVICE.GAME);

	/// <summary>
	/// skipLoginUrl defaults to false.
	/// </summary>
	void HTTPRequest(string salt, string url, string endpoint, JSONClass objGet, JSONClass objPost, Action<string> succesCallback, Action<string> errorCallback, bool skipLoginUrl = false);

	void HTTPPostRequest(string salt, string url, string endpoint, JSONClass objGet, JSONClass objPost, bool encode, Action<string> succesCallback, Action<string> errorCallback);

	void DownloadJSON(string json, string hash, string configExtension);

	/// <summary>
	/// titansArray defaults to null when the caller omits it.
	/// </summary>
	void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel, JSONArray titansArray = null);
}
