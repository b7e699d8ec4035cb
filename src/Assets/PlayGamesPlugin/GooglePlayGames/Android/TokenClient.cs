/*
 * Gets the account's email, either directly or through a status callback, and an access token, and
 * fetches an ID token for a server client id asynchronously.
 */
using GooglePlayGames.BasicApi;
using System;

namespace GooglePlayGames
{
	internal interface TokenClient
	{
		string GetEmail();

		void GetEmail(Action<CommonStatusCodes, string> callback);

		string GetAccessToken();

		void GetIdToken(string serverClientId, Action<string> idTokenCallback);

		void SetRationale(string rationale);
	}
}
