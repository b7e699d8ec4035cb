// Stand-in for the game's server: the HTTP services (PvP, rankings, alliances, player states, messages) and chat.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		string Service(string host, string path, string method, Dictionary<string, string> form)
		{
			return null;
		}

		JsonNode Chat(string playerId, JsonObject msg)
		{
			return null;
		}
	}
}
