// Stand-in setting for the game's server hosts: env GAME_SERVER_URL points them at a local server (used by WWW and the BestHTTP stand-in).
using System;

namespace BestHTTP
{
	public static class HostRedirect
	{
		// Header carrying the host the game meant (its first label tells login, commands, config... apart).
		public const string Header = "X-Original-Host";

		public static bool IsGameHost(string h) => h == "game-backend.example" || h.EndsWith(".game-backend.example") || h == "config.example" || h == "levels.example";

		// The address to contact; originalHost is set when the URL was redirected.
		public static Uri Rewrite(Uri uri, out string originalHost)
		{
			originalHost = null;
			string target = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(target) || !IsGameHost(uri.Host)) return uri;
			var t = new Uri(target);
			originalHost = uri.Host;
			bool ws = uri.Scheme == "ws" || uri.Scheme == "wss", tls = t.Scheme == "https";
			return new UriBuilder(uri) { Scheme = ws ? (tls ? "wss" : "ws") : t.Scheme, Host = t.Host, Port = t.Port }.Uri;
		}
	}
}
