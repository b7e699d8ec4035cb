// Stand-in for the game's server: login and register, the game data files, the commands WebSocket and the
// services the client calls, answered on 127.0.0.1 only from what the client sends and the player states it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		// The game data files the client downloads at login (GameDataManager.ParseConfig reads each).
		public static readonly string[] ConfigNames = { "texts", "globals", "items", "player", "alliances", "goals", "tutorial", "store", "offers", "autobattle", "forge", "hangar", "extractors", "pve_events", "pve", "academy", "fuser", "pvp", "defense", "notifications", "defense_models", "black_market", "time_box", "video_ads" };

		readonly HttpListener _listener = new HttpListener();
		readonly string _dataDir;
		readonly string _resourcesDir;
		readonly string _startState;
		readonly Dictionary<string, string> _configHashes = new Dictionary<string, string>();
		readonly object _lock = new object();
		JsonObject _players;
		readonly Random _random = new Random();

		public string Url { get; }
		public readonly List<string> Received = new List<string>();

		// dataDir keeps the registered players (players.json); resourcesDir holds the game data files;
		// startState is the state file a new player gets (the start of the tutorial by default).
		public Server(string dataDir, string resourcesDir, string startState = null)
		{
			_dataDir = dataDir;
			_resourcesDir = resourcesDir;
			_startState = startState ?? Path.Combine(StatesDir, "new_player.json");
			Directory.CreateDirectory(dataDir);
			string playersFile = Path.Combine(dataDir, "players.json");
			_players = File.Exists(playersFile) ? JsonNode.Parse(File.ReadAllText(playersFile)).AsObject() : new JsonObject();
			LoadWorld();
			// Each file by its hash; a language's texts stand in texts_{lang}.json.
			foreach (string file in Directory.GetFiles(resourcesDir, "*.json"))
			{
				_configHashes[Path.GetFileNameWithoutExtension(file)] = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(ConfigText(Path.GetFileNameWithoutExtension(file))))).ToLowerInvariant();
			}
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port;
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			Task.Run(Loop);
		}

		public static string StatesDir => Path.Combine(AppContext.BaseDirectory, "states");

		async Task Loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await _listener.GetContextAsync(); }
				catch { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		async Task Handle(HttpListenerContext ctx)
		{
			string host = ctx.Request.Headers["X-Original-Host"] ?? "";
			string path = ctx.Request.Url.AbsolutePath;
			try
			{
				if (ctx.Request.IsWebSocketRequest)
				{
					await Commands(ctx, path.Trim('/'));
					return;
				}
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				var form = Form(ctx.Request.Url.Query.TrimStart('?'));
				foreach (var kv in Form(body)) form[kv.Key] = kv.Value;
				lock (Received) Received.Add(host + path);
				if (host.StartsWith("config.")) { Reply(ctx, Config(path)); }
				else if (host.Contains("login.")) { Reply(ctx, Login(path, form)); }
				else { Reply(ctx, Service(host, path, ctx.Request.HttpMethod, form)); }
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[GameServer] " + e);
				try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
			}
		}

		static Dictionary<string, string> Form(string text)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		static void Reply(HttpListenerContext ctx, string text)
		{
			if (text == null) { ctx.Response.StatusCode = 404; text = "{\"status\":\"error\",\"error\":\"not found\"}"; }
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		string Config(string path)
		{
			string hash = Path.GetFileNameWithoutExtension(path);
			var kv = _configHashes.FirstOrDefault(c => c.Value == hash);
			return kv.Key == null ? null : ConfigText(kv.Key);
		}

		// A game data file as served: with world.json's "pve_events_start" set, the PvE events' schedule (pve_events.json's const.start) begins then.
		string ConfigText(string name)
		{
			string text = File.ReadAllText(Path.Combine(_resourcesDir, name + ".json"));
			if (name != "pve_events" || _world["pve_events_start"] == null) return text;
			var data = JsonNode.Parse(text);
			data["const"]["start"] = Int(_world["pve_events_start"]);
			return data.ToJsonString();
		}

		static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		// GET login.../tw/ registers a new player; GET login.../tw/{id} logs an existing one in.
		string Login(string path, Dictionary<string, string> query)
		{
			string id = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Skip(1).FirstOrDefault();
			JsonObject player;
			lock (_lock)
			{
				if (string.IsNullOrEmpty(id) || !_players.ContainsKey(id))
				{
					id = (100000 + _players.Count + 1).ToString();
					player = new JsonObject { ["name"] = "Player" + id, ["state"] = JsonNode.Parse(File.ReadAllText(_startState)) };
					_players[id] = player;
					Save();
				}
				player = _players[id].AsObject();
			}
			var config = new JsonObject();
			foreach (string name in ConfigNames)
			{
				string file = name == "texts" && query.TryGetValue("lang", out string lang) && _configHashes.ContainsKey("texts_" + lang) ? "texts_" + lang : name;
				if (_configHashes.TryGetValue(file, out string hash)) config[name] = hash;
			}
			var data = new JsonObject
			{
				["player"] = id,
				["session"] = ((uint)_random.Next(100000, int.MaxValue)).ToString(),
				["ts"] = Now,
				["version"] = 1,
				["extension"] = "",
				["config"] = config,
				["urls"] = new JsonObject { ["store"] = "market://details?id=com.studio.titans", ["twitter"] = new JsonArray("", ""), ["facebook"] = new JsonArray("", "") },
				["state"] = player["state"].DeepClone(),
			};
			return new JsonObject { ["status"] = "success", ["data"] = data }.ToJsonString();
		}

		void Save()
		{
			File.WriteAllText(Path.Combine(_dataDir, "players.json"), _players.ToJsonString());
		}

		// The commands WebSocket: each command packet is acked with its pack number; settings and chat are answered on their channels.
		async Task Commands(HttpListenerContext ctx, string playerId)
		{
			var wsCtx = await ctx.AcceptWebSocketAsync(null);
			WebSocket ws = wsCtx.WebSocket;
			lock (_sockets) _sockets[playerId] = ws;
			var buffer = new byte[1 << 16];
			while (ws.State == WebSocketState.Open)
			{
				var text = new StringBuilder();
				WebSocketReceiveResult r;
				do
				{
					r = await ws.ReceiveAsync(buffer, CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); return; }
					text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
				} while (!r.EndOfMessage);
				lock (Received) Received.Add("ws " + text);
				JsonNode answer = Message(playerId, JsonNode.Parse(text.ToString()).AsObject());
				if (answer != null)
				{
					await Send(ws, answer);
				}
			}
		}

		JsonNode Message(string playerId, JsonObject msg)
		{
			if (msg.ContainsKey("pack"))
			{
				foreach (var cmd in (msg["cmds"] as JsonObject ?? new JsonObject()).Select(c => c.Value as JsonObject))
				{
					if ((string)cmd?["cmd"] == "message_send") lock (_lock) Gift(playerId, cmd);
					if ((string)cmd?["cmd"] == "pve_event_end") EventResult(playerId, cmd);
				}
				return new JsonObject { ["status"] = "success", ["data"] = new JsonObject { ["pack"] = msg["pack"].GetValue<int>() } };
			}
			string channel = (string)msg["channel"], type = (string)msg["type"];
			if (channel == "settings" && type == "login")
			{
				JsonObject player;
				lock (_lock) player = _players[playerId]?.AsObject();
				var data = new JsonObject
				{
					["offers"] = new JsonObject(),
					["rankings"] = new JsonObject { ["ranking"] = "ranking", ["alliance_ranking"] = "alliance_ranking" },
					["trophies"] = player?["state"]?["player"]?["trophies"]?.DeepClone() ?? 0,
				};
				if (player?["state"]?["alliance"] is JsonObject al) data["alliance"] = al.DeepClone();
				return new JsonObject { ["channel"] = channel, ["type"] = type, ["data"] = data };
			}
			if (channel == "settings" && type == "return")
			{
				return new JsonObject { ["channel"] = channel, ["type"] = type, ["data"] = new JsonObject { ["ts"] = Now, ["config"] = 1 } };
			}
			return Chat(playerId, msg);
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
