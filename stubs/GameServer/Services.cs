// Stand-in for the game's server: the HTTP services (PvP, rankings, alliances, player states, maps, messages, stats, payments) and chat,
// answered from the players it holds (the registered ones and those of states/enemy_*.json) and the alliances, messages and logs it keeps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public partial class Server
	{
		const int LockSeconds = 900, Top = 50;
		// alliances, maps, messages, battle logs, chat rooms, the wonder lock: kept in world.json beside players.json
		JsonObject _world;
		readonly Dictionary<string, WebSocket> _sockets = new Dictionary<string, WebSocket>();
		readonly Dictionary<WebSocket, SemaphoreSlim> _gates = new Dictionary<WebSocket, SemaphoreSlim>();

		JsonObject Alliances => _world["alliances"].AsObject();
		JsonArray Messages => _world["messages"].AsArray();
		JsonArray Logs => _world["logs"].AsArray();

		void LoadWorld()
		{
			string file = Path.Combine(_dataDir, "world.json");
			_world = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
			foreach (string k in new[] { "alliances", "maps", "chat", "lock" }) if (!_world.ContainsKey(k)) _world[k] = new JsonObject();
			foreach (string k in new[] { "messages", "logs" }) if (!_world.ContainsKey(k)) _world[k] = new JsonArray();
			// the world's war (alliances.json's war 1) begins with the world, its joining days behind it: the alliances gather flags, then fight for the wonder
			if (!_world.ContainsKey("war")) _world["war"] = new JsonObject { ["war"] = 1, ["start"] = Now - 86400 * Int(JsonNode.Parse(File.ReadAllText(Path.Combine(_resourcesDir, "alliances.json")))["wars"]["1"]["step01"]) };
			if (Directory.Exists(StatesDir))
				foreach (string f in Directory.GetFiles(StatesDir, "enemy_*.json"))
				{
					string id = Path.GetFileNameWithoutExtension(f).Substring(6);
					_players[id] = new JsonObject { ["name"] = "Player" + id, ["state"] = JsonNode.Parse(File.ReadAllText(f)) };
				}
			foreach (var kv in _players)
			{
				var al = kv.Value["state"]?["alliance"];
				string aid = Int(al?["id"]).ToString();
				if (aid != "0" && !Alliances.ContainsKey(aid))
					Alliances[aid] = new JsonObject { ["alliance"] = int.Parse(aid), ["name"] = (string)al["name"], ["motto"] = "", ["lang"] = 0, ["flag"] = (string)al["flag"] ?? "1_0_0_0_0_0", ["open"] = true, ["level"] = 1, ["wonders"] = 0, ["map"] = "" };
			}
		}

		void Store()
		{
			Save();
			File.WriteAllText(Path.Combine(_dataDir, "world.json"), _world.ToJsonString());
		}

		static int Int(JsonNode n) => n != null && double.TryParse(n.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
		static string Ok(JsonNode data) => new JsonObject { ["status"] = "success", ["data"] = data ?? new JsonObject() }.ToJsonString();
		static string Err(string error, JsonNode data = null) => new JsonObject { ["status"] = "error", ["error"] = error, ["data"] = data }.ToJsonString();
		static string Hash(string s) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).Substring(0, 12).ToLowerInvariant();

		JsonObject St(string id) => _players[id]?["state"]?.AsObject();
		JsonObject Sub(JsonObject o, string key) => o[key] as JsonObject ?? (JsonObject)(o[key] = new JsonObject());
		int Trophies(string id) => Int(St(id)?["player"]?["trophies"]);
		int Power(string id) => Int(St(id)?["player"]?["power"]);
		int Icon(string id) => Int(St(id)?["userData"]?["icon"]);
		string Name(string id) => St(id)?["userData"]?["pvp_name"] is JsonNode n && (string)n != "" ? (string)n : (string)_players[id]["name"];
		string AllianceOf(string id) => Int(St(id)?["alliance"]?["id"]).ToString();
		int Rank(string id) => Int(St(id)?["alliance"]?["rank"]);
		string MapId(string id) => (string)_players[id]["mapId"] ?? "";
		string StateId(string id) => Hash(St(id).ToJsonString());
		IEnumerable<string> Members(string aid) => _players.Select(kv => kv.Key).Where(id => aid != "0" && AllianceOf(id) == aid);

		// A PvE event's won battle (pve_event_end): the event ranking keeps the player's best points, reckoned as the end screen does them:
		// the turrets destroyed, in % of the event map's (its grid but the door, id 7) x turrets_mult, times the seconds left x time_mult.
		void EventResult(string me, JsonObject cmd)
		{
			if ((bool?)cmd["win"] != true) return;
			var events = JsonNode.Parse(ConfigText("pve_events"));
			var grid = JsonNode.Parse(File.ReadAllText(Path.Combine(_resourcesDir, "ScenariosSaves", (string)events["events"][cmd["id"].ToString()]["map"] + ".json")))["grid"].AsArray();
			int turrets = grid.Count(g => Int(g["id"]) != 7), destroyed = cmd["turrets"].AsObject().Sum(t => Int(t.Value));
			int points = (int)Math.Round(Math.Round(turrets == 0 ? 100.0 : 100.0 * destroyed / turrets) * (double)events["const"]["turrets_mult"]) * (int)Math.Round(Int(cmd["time"]) * (double)events["const"]["time_mult"]);
			lock (_lock)
			{
				var pd = Sub(St(me), "player");
				if (points > Int(pd["pve_points"])) pd["pve_points"] = points;
				Store();
			}
		}

		static JsonArray Arr(IEnumerable<JsonNode> items)
		{
			var a = new JsonArray();
			foreach (var i in items) a.Add(i);
			return a;
		}

		// the client's trophies change for a fight, from pvp.json's "ranking" table (as GameDataManager.GetTrophies reads it)
		(int win, int lose) Bet(int mine, int his)
		{
			var table = JsonNode.Parse(File.ReadAllText(Path.Combine(_resourcesDir, "pvp.json")))["ranking"].AsObject().OrderByDescending(kv => int.Parse(kv.Key)).ToList();
			var row = table.FirstOrDefault(kv => mine - his >= int.Parse(kv.Key)).Value ?? table.Last().Value;
			return (Int(row["win"]), Int(row["lose"]));
		}

		static int TournamentEnd => (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 604800 + 1) * 604800;

		string Service(string host, string path, string method, Dictionary<string, string> form)
		{
			string me = form.GetValueOrDefault("player") ?? "";
			string[] parts = path.Trim('/').Split('/');
			lock (_lock)
			{
				if (host.StartsWith("stats.")) return Ok(null);
				if (host.StartsWith("payments.")) return new JsonObject { ["status"] = "fail", ["data"] = new JsonObject { ["message"] = "Invalid purchase" } }.ToJsonString();
				// /{player}/{state}.json: a player's stored state, with the settings the PvP screens read
				if (host.StartsWith("tw-player-states."))
				{
					string id = parts[0];
					if (parts.Length != 2 || !_players.ContainsKey(id)) return null;
					var s = St(id).DeepClone().AsObject();
					s["settings"] = new JsonObject { ["name"] = Name(id), ["icon"] = Icon(id) };
					return s.ToJsonString();
				}
				// /{player}/{map}.json: the defense map a player saved
				if (host.StartsWith("tw-player-maps."))
					// player 0 holds the default maps (globals' PVP_DEFAULT_MAP_n: the game's ScenariosSaves/pvp(n+1))
					return parts.Length == 2 && parts[0] == "0" && File.Exists(Path.Combine(_resourcesDir, "ScenariosSaves", parts[1])) ? File.ReadAllText(Path.Combine(_resourcesDir, "ScenariosSaves", parts[1])) : parts.Length == 2 && _players.ContainsKey(parts[0]) && MapId(parts[0]) == Path.GetFileNameWithoutExtension(parts[1]) ? (string)_players[parts[0]]["map"] : null;
				// /{map}.json: a level's layout (a PvE event's map), as the game's ScenariosSaves hold them
				if (host.StartsWith("levels."))
					return parts.Length == 1 && File.Exists(Path.Combine(_resourcesDir, "ScenariosSaves", parts[0])) ? File.ReadAllText(Path.Combine(_resourcesDir, "ScenariosSaves", parts[0])) : null;
				if (!host.StartsWith("tw-services.") || (!_players.ContainsKey(me) && path != "/client/migrate")) return null;
				string r = Game(me, method + " " + path.TrimEnd('/'), form);
				if (method != "GET") Store();
				return r;
			}
		}

		string Game(string me, string call, Dictionary<string, string> form)
		{
			string F(string k) => form.GetValueOrDefault(k);
			string aid = AllianceOf(me);
			switch (call)
			{
				case "GET /pvp/opponents":
				{
					var ops = _players.Select(kv => kv.Key).Where(id => id != me && St(id)?["buildings"]?["defense"] != null && (aid == "0" || AllianceOf(id) != aid))
						.OrderBy(id => Math.Abs(Trophies(id) - Trophies(me))).Take(3);
					return Ok(new JsonObject { ["ranking"] = "ranking", ["trophies"] = Trophies(me), ["opponents"] = Arr(ops.Select(Opponent)) });
				}
				case "GET /pvp/opponent":
				{
					string id = F("opponent");
					if (id == null || !_players.ContainsKey(id)) return Err("no such player");
					return Ok(new JsonObject { ["ranking"] = "ranking", ["trophies"] = Trophies(id), ["opponent"] = Opponent(id) });
				}
				case "POST /pvp/result":
					return PvPResult(me, F("defender"), F("result") == "win", F("data"), F("titans"));
				case "GET /pvp/log":
					return Ok(new JsonObject { ["log"] = BattleLog(me), ["trophies"] = Trophies(me), ["ranking"] = "ranking" });
				case "GET /pvp/ranking":
					return Ranking(me, F("ranking"));
				case "GET /pve_event/ranking":
				{
					var board = _players.Select(kv => kv.Key).Where(id => Int(St(id)?["player"]?["pve_points"]) > 0).OrderByDescending(id => Int(St(id)["player"]["pve_points"])).ToList();
					return Ok(new JsonObject
					{
						["position"] = board.IndexOf(me), // from 0, -1 when not ranked
						["points"] = Int(St(me)["player"]?["pve_points"]),
						["leaderboard"] = Arr(board.Take(Top).Select(id => (JsonNode)new JsonObject { ["player"] = int.Parse(id), ["icon"] = Icon(id), ["name"] = Name(id), ["power"] = Power(id), ["points"] = Int(St(id)["player"]["pve_points"]) })),
					});
				}
				case "GET /player/map":
					return Ok((string)_players[me]["map"] ?? "");
				case "PUT /player/map":
					_players[me]["map"] = F("data") ?? "";
					_players[me]["mapId"] = Hash(F("data") ?? "");
					return Ok(new JsonObject { ["map"] = MapId(me) });
				case "POST /player/settings":
				case "PUT /player/settings":
				{
					string name = F("name"), owner = name == null ? null : _players.Select(kv => kv.Key).FirstOrDefault(id => Name(id) == name);
					if (owner != null && owner != me) return Ok(new JsonObject { ["unique"] = false, ["id"] = owner });
					var ud = Sub(St(me), "userData");
					if (name != null) ud["pvp_name"] = name;
					if (F("icon") != null) ud["icon"] = int.Parse(F("icon"));
					return Ok(new JsonObject { ["unique"] = true, ["id"] = me });
				}
				case "GET /player/name":
				{
					string id = _players.Select(kv => kv.Key).FirstOrDefault(p => Name(p) == F("name"));
					return id == null ? Err("not found") : Ok(new JsonObject { ["unique"] = false, ["id"] = id });
				}
				case "GET /player/info":
				{
					string id = F("info");
					if (id == null || !_players.ContainsKey(id)) return Err("no such player");
					var al = new JsonObject { ["id"] = 0 };
					if (AllianceOf(id) != "0" && Alliances[AllianceOf(id)] is JsonObject a)
						al = new JsonObject { ["id"] = int.Parse(AllianceOf(id)), ["name"] = (string)a["name"], ["level"] = Int(a["level"]), ["flag"] = (string)a["flag"], ["rank"] = Rank(id) };
					return Ok(new JsonObject
					{
						["name"] = Name(id), ["icon"] = Icon(id), ["trophies"] = Trophies(id), ["power"] = Power(id), ["defense"] = Int(St(id)["buildings"]?["defense"]?["level"]),
						["collects"] = (St(id)["collections"] as JsonObject)?.Count ?? 0, ["state"] = StateId(id), ["map"] = MapId(id), ["alliance"] = al,
					});
				}
				case "POST /player/feedback":
					return Ok(Send(me, "p2w", "0", "text", F("message")));
				case "PUT /client/migrate":
					return F("account") != null && _players.ContainsKey(F("account")) ? Ok(new JsonObject { ["player"] = F("account") }) : Err("no such account");
				case "POST /message":
				{
					string head = F("head"), to = F("to") ?? "";
					if (head == "p2p" && !_players.ContainsKey(to) || head == "p2a" && !Alliances.ContainsKey(to)) return Err("no such recipient");
					return Ok(Send(me, head, to, F("body"), F("text")));
				}
				case "GET /messages":
				{
					if (F("log") != null) return Ok(BattleLog(me));
					string alliance = F("alliance");
					if (alliance != null && alliance != aid) return Err("not a member");
					return Ok(Arr(Messages.Where(m => alliance != null ? (string)m["head"] == "p2a" && (string)m["to"] == alliance : (string)m["head"] != "p2a" && (string)m["to"] == me).Select(m => m.DeepClone())));
				}
				case "GET /alliances":
				case "GET /alliance/ranking":
					return Ok(Arr(Alliances.Select(kv => kv.Key).Select(AllianceView).OrderByDescending(v => Int(v["wonders"])).ThenByDescending(v => Int(v["power"]))));
				case "GET /alliance/state":
				case "GET /alliance/info":
					return Alliances.ContainsKey(F("alliance") ?? "") ? Ok(AllianceState(F("alliance"))) : Err("no such alliance");
				case "POST /alliance/state":
				{
					if (Alliances.Any(kv => (string)kv.Value["name"] == F("name"))) return Err("name taken", new JsonObject { ["unique"] = false });
					string id = (Alliances.Select(kv => int.Parse(kv.Key)).DefaultIfEmpty(0).Max() + 1).ToString();
					Alliances[id] = new JsonObject
					{
						["alliance"] = int.Parse(id), ["name"] = F("name"), ["motto"] = F("motto") ?? "", ["lang"] = int.TryParse(F("lang"), out int l) ? l : 0,
						["flag"] = F("flag") ?? "1_0_0_0_0_0", ["open"] = F("open") != "false", ["level"] = 1, ["wonders"] = 0, ["map"] = "",
					};
					Leave(me);
					Join(me, id, 1);
					return Ok(new JsonObject { ["alliance"] = int.Parse(id), ["unique"] = true });
				}
				case "PUT /alliance/state":
				{
					if (F("alliance") != aid || Rank(me) != 1) return Err("not the leader");
					if (F("name") != null && Alliances.Any(kv => kv.Key != aid && (string)kv.Value["name"] == F("name"))) return Err("name taken", new JsonObject { ["unique"] = false });
					var a = Alliances[aid].AsObject();
					foreach (string k in new[] { "name", "motto", "flag" }) if (F(k) != null) a[k] = F(k);
					if (F("lang") != null) a["lang"] = int.Parse(F("lang"));
					if (F("open") != null) a["open"] = F("open") == "true";
					foreach (string m in Members(aid).ToList()) Join(m, aid, Rank(m));
					return Ok(new JsonObject { ["unique"] = true });
				}
				case "PUT /alliance/join":
				{
					string id = F("alliance") ?? "";
					bool invited = Messages.Any(m => (string)m["body"] == "invite" && (string)m["to"] == me && (string)m["alliance"] == id);
					if (id == aid) return Err("already a member");
					if (!Alliances.ContainsKey(id) || !(bool)Alliances[id]["open"] && !invited) return Err("closed alliance");
					Leave(me);
					return Ok(Join(me, id, 4));
				}
				case "PUT /alliance/accept":
				{
					string m = F("member") ?? "";
					if (aid == "0" || Rank(me) > 2 || !Messages.Any(x => (string)x["body"] == "apply" && (string)x["from"] == m && (string)x["to"] == aid)) return Err("no application");
					Leave(m);
					Push(m, "alliance", "accept", Join(m, aid, 4));
					return Ok(AllianceView(aid));
				}
				case "PUT /alliance/leave":
					Leave(me);
					return Ok(null);
				case "PUT /alliance/kick":
				case "PUT /alliance/rank":
				{
					string m = F("member") ?? "";
					int rank = call.EndsWith("kick") ? 0 : int.TryParse(F("rank"), out int rk) ? rk : 0;
					if (aid == "0" || AllianceOf(m) != aid || Rank(me) >= Rank(m) || rank != 0 && (rank <= Rank(me) || rank > 4)) return Err("not allowed");
					if (rank == 0)
					{
						Leave(m);
						Push(m, "alliance", "kick", new JsonObject());
					}
					else
					{
						St(m)["alliance"]["rank"] = rank;
						Push(m, "alliance", "rank", new JsonObject { ["rank"] = rank });
					}
					return Ok(null);
				}
				case "GET /alliance/lock":
				case "PUT /alliance/lock":
				{
					var lk = _world["lock"].AsObject();
					bool free = Int(lk["ts"]) + LockSeconds < Now;
					if (call.StartsWith("PUT"))
					{
						if (aid == "0" || !free && lk["alliance"]?.ToString() != aid) return Ok(new JsonObject { ["acquired"] = false, ["alliance"] = Int(lk["alliance"]), ["ts"] = Int(lk["ts"]) });
						lk["alliance"] = int.Parse(aid);
						lk["ts"] = Now;
						return Ok(new JsonObject { ["acquired"] = true, ["alliance"] = int.Parse(aid), ["ts"] = Now });
					}
					return Ok(new JsonObject { ["alliance"] = free ? 0 : Int(lk["alliance"]), ["ts"] = free ? 0 : Int(lk["ts"]) });
				}
				case "GET /alliance/map":
				{
					string owner = WonderOwner();
					return owner == "0" ? Err("no wonder owner") : Ok(new JsonObject { ["alliance"] = int.Parse(owner), ["hash"] = (string)Alliances[owner]["map"] });
				}
				case "POST /alliance/map":
				{
					// the attack on the wonder's owner: every defense left at 0 armor takes the wonder
					string owner = WonderOwner();
					var left = JsonNode.Parse(F("result") ?? "{}").AsObject();
					bool won = aid != "0" && owner != aid && left.All(kv => Int(kv.Value) <= 0);
					if (won)
					{
						if (owner != "0") Alliances[owner]["wonders"] = Math.Max(0, Int(Alliances[owner]["wonders"]) - 1);
						Alliances[aid]["wonders"] = Int(Alliances[aid]["wonders"]) + 1;
					}
					_world["lock"] = new JsonObject();
					return Ok(new JsonObject { ["won"] = won, ["wonder"] = int.Parse(WonderOwner()) });
				}
				case "GET /alliance/map/edit":
				{
					var map = _world["maps"][F("map") ?? ""];
					return Ok(map?.DeepClone() ?? new JsonObject { ["map"] = new JsonObject(), ["titans"] = new JsonObject() });
				}
				case "POST /alliance/map/edit":
				{
					if (aid == "0") return Err("no alliance");
					// titans: the editing's changes ({id, ref} placed, {id} taken away), applied to the titans of the alliance's stored map
					var titans = (_world["maps"][(string)Alliances[aid]["map"] ?? ""]?["titans"] as JsonObject)?.DeepClone().AsObject() ?? new JsonObject();
					foreach (var c in JsonNode.Parse(F("titans") is string t && t != "" ? t : "[]").AsArray())
						if (c["ref"] != null) titans[Int(c["id"]) + "_ref"] = (string)c["ref"];
						else { titans.Remove(Int(c["id"]) + "_ref"); titans.Remove(Int(c["id"]) + "_data"); }
					string hash = Hash(F("map") + titans.ToJsonString());
					_world["maps"][hash] = new JsonObject { ["map"] = JsonNode.Parse(F("map") ?? "{}"), ["titans"] = titans };
					Alliances[aid]["map"] = hash;
					return Ok(new JsonObject { ["hash"] = hash });
				}
			}
			return null;
		}

		JsonNode Opponent(string id) => new JsonObject { ["player"] = int.Parse(id), ["state"] = StateId(id), ["map"] = MapId(id), ["trophies"] = Trophies(id) };

		JsonObject Who(string id) => new JsonObject { ["id"] = int.Parse(id), ["name"] = Name(id), ["icon"] = Icon(id), ["trophies"] = Trophies(id) };

		JsonArray BattleLog(string me) => Arr(Logs.Where(l => l["attacker"]["id"].ToString() == me || l["defender"]["id"].ToString() == me).Reverse().Take(Top).Select(l => l.DeepClone()));

		// a fight's end: trophies by pvp.json's table, resources taken from the defender by pvp.json's level table, the log kept and sent to the defender
		string PvPResult(string me, string defender, bool win, string data = null, string titans = null)
		{
			if (defender == null || !_players.ContainsKey(defender)) return Err("no such defender");
			int mine = Trophies(me), his = Trophies(defender);
			var (w, l) = Bet(mine, his);
			int change = win ? w : -Math.Min(l, mine), t = 0, u = 0, xp = 0;
			var dst = St(defender);
			if (win)
			{
				var lvl = JsonNode.Parse(File.ReadAllText(Path.Combine(_resourcesDir, "pvp.json")))["level"][Math.Max(1, Int(dst["buildings"]?["defense"]?["level"])).ToString()];
				var res = Sub(dst, "resources");
				t = Math.Min(Int(res["t"]), (int)Math.Round(Int(res["t"]) * lvl["t"].GetValue<double>()) + Int(lvl["t_base"]));
				u = Math.Min(Int(res["u"]), (int)Math.Round(Int(res["u"]) * lvl["u"].GetValue<double>()) + Int(lvl["u_base"]));
				xp = Int(lvl["xp"]);
				res["t"] = Int(res["t"]) - t;
				res["u"] = Int(res["u"]) - u;
				var mres = Sub(St(me), "resources");
				mres["t"] = Int(mres["t"]) + t;
				mres["u"] = Int(mres["u"]) + u;
			}
			// a win over another alliance's member is a flag for the winner's alliance on the war map
			string aid = AllianceOf(me), other = AllianceOf(defender);
			if (win && aid != "0" && other != "0" && aid != other) Alliances[aid]["flags"] = Int(Alliances[aid]["flags"]) + 1;
			Sub(St(me), "player")["trophies"] = mine + change;
			Sub(dst, "player")["trophies"] = Math.Max(0, his - change);
			string id = (Logs.Count + 1).ToString();
			// the report the defender's battle log opens: the seed and level the attacker sent, its titans and power, what it took
			var report = JsonNode.Parse(data ?? "{}").AsObject();
			report["titans"] = JsonNode.Parse(titans ?? "[]");
			report["stolen"] = new JsonObject { ["resources"] = new JsonObject { ["t"] = t, ["u"] = u }, ["pieces"] = new JsonObject(), ["artifacts"] = new JsonObject() };
			var attacker = Who(me);
			attacker["power"] = Int(report["total_power"]);
			var log = new JsonObject { ["id"] = id, ["ts"] = Now, ["result"] = win ? "win" : "lose", ["attacker"] = attacker, ["defender"] = Who(defender), ["trophies"] = new JsonObject { ["global"] = change }, ["stolen"] = new JsonObject { ["t"] = t, ["u"] = u }, ["data"] = report };
			Logs.Add(log);
			Push(defender, "battle", "log", log.DeepClone());
			return Ok(new JsonObject
			{
				["id"] = id, ["xp"] = xp,
				["start"] = new JsonObject { ["player"] = mine, ["defender"] = his },
				["trophies"] = new JsonObject { ["global"] = mine + change, ["ranking"] = mine + change },
				["stolen"] = new JsonObject { ["resources"] = new JsonObject { ["t"] = t, ["u"] = u } },
			});
		}

		// /pvp/ranking?ranking=global|pvp|alliances: players by trophies, or alliances by their members' trophies
		string Ranking(string me, string ranking)
		{
			string name = ranking == "alliances" ? "alliance_ranking" : ranking == "pvp" ? "ranking" : "global";
			var data = new JsonObject { ["ranking"] = name, ["end"] = TournamentEnd, ["trophies"] = new JsonObject { ["global"] = Trophies(me), ["ranking"] = Trophies(me) } };
			if (ranking == "alliances")
			{
				var board = Alliances.Select(kv => AllianceView(kv.Key)).OrderByDescending(v => Int(v["trophies"])).ToList();
				string aid = AllianceOf(me);
				data["leaderboard"] = Arr(board.Take(Top));
				data["position"] = new JsonObject { [name] = board.FindIndex(v => v["alliance"].ToString() == aid) + 1 };
				var mine = board.FirstOrDefault(v => v["alliance"].ToString() == aid);
				data["alliance"] = new JsonObject { ["power"] = Int(mine?["power"]), ["members"] = Int(mine?["members"]) };
			}
			else
			{
				var board = _players.Select(kv => kv.Key).OrderByDescending(Trophies).ToList();
				data["leaderboard"] = Arr(board.Take(Top).Select(id => (JsonNode)new JsonObject { ["player"] = int.Parse(id), ["name"] = Name(id), ["trophies"] = Trophies(id), ["power"] = Power(id), ["icon"] = Icon(id), ["map"] = MapId(id) }));
				data["position"] = new JsonObject { [name] = board.IndexOf(me) + 1 };
			}
			return Ok(data);
		}

		JsonNode AllianceView(string aid)
		{
			var v = Alliances[aid].DeepClone().AsObject();
			var members = Members(aid).ToList();
			v["members"] = members.Count;
			v["power"] = members.Sum(Power);
			v["trophies"] = members.Sum(Trophies);
			return v;
		}

		JsonObject AllianceState(string aid)
		{
			var a = AllianceView(aid).AsObject();
			var players = new JsonObject();
			for (int r = 1; r <= 4; r++) a["rank_" + r] = Arr(Members(aid).Where(m => Rank(m) == r).Select(m => (JsonNode)m));
			foreach (string m in Members(aid))
				players[m] = new JsonObject { ["alliance"] = int.Parse(aid), ["map"] = MapId(m), ["data"] = m, ["state"] = StateId(m), ["icon"] = Icon(m), ["name"] = Name(m), ["power"] = Power(m), ["trophies"] = Trophies(m), ["rank"] = Rank(m) };
			a["war_map"] = Arr(Alliances.Select(kv => AllianceView(kv.Key)));
			var war = new JsonObject { ["war"] = Int(_world["war"]["war"]), ["day"] = (Now - Int(_world["war"]["start"])) / 86400 };
			return new JsonObject { ["alliance"] = a, ["players"] = players, ["wonder"] = int.Parse(WonderOwner()), ["war"] = war };
		}

		string WonderOwner() => Alliances.Where(kv => Int(kv.Value["wonders"]) > 0).OrderByDescending(kv => Int(kv.Value["wonders"])).Select(kv => kv.Key).FirstOrDefault() ?? "0";

		// membership lives in the player's state ("alliance": id, name, rank, flag), as the client reads it at login
		JsonObject Join(string id, string aid, int rank)
		{
			var a = Alliances[aid];
			St(id)["alliance"] = new JsonObject { ["id"] = int.Parse(aid), ["name"] = (string)a["name"], ["rank"] = rank, ["flag"] = (string)a["flag"] };
			return new JsonObject { ["alliance"] = int.Parse(aid), ["name"] = (string)a["name"], ["rank"] = rank, ["flag"] = (string)a["flag"] };
		}

		void Leave(string id)
		{
			string aid = AllianceOf(id);
			St(id).Remove("alliance");
			if (aid == "0") return;
			var left = Members(aid).OrderBy(Rank).ToList();
			if (left.Count == 0) Alliances.Remove(aid);
			else if (Rank(left[0]) != 1) St(left[0])["alliance"]["rank"] = 1;
		}

		// a message kept in the mailbox and sent to its recipients' WebSockets (a player, or every member of an alliance)
		JsonObject Send(string from, string head, string to, string body, string text, JsonObject items = null)
		{
			var m = new JsonObject
			{
				["id"] = Messages.Count + 1, ["hash"] = (Messages.Count + 1).ToString(), ["head"] = head, ["body"] = body ?? "text", ["from"] = from, ["to"] = to,
				["name"] = Name(from), ["icon"] = Icon(from), ["text"] = text ?? "", ["ts"] = Now, ["state"] = StateId(from),
				// an invite names the alliance to join; other messages the writer's alliance, as its slot's reply reads it
				["alliance"] = body == "invite" ? AllianceOf(from) : new JsonObject { ["id"] = int.Parse(AllianceOf(from)) },
			};
			foreach (var kv in items ?? new JsonObject()) m[kv.Key] = kv.Value?.DeepClone();
			Messages.Add(m);
			foreach (string r in head == "p2a" ? Members(to).ToList() : new List<string> { to })
				if (r != from) Push(r, "mailbox", head == "p2a" ? "alliance" : "player", m.DeepClone());
			return m.DeepClone().AsObject();
		}

		// a member's gift (the message_send command): an item message with its resources, artifacts and the sender's pieces, for the receiver to claim
		void Gift(string from, JsonObject cmd)
		{
			var pieces = new JsonArray();
			foreach (var id in cmd["pieces"] as JsonArray ?? new JsonArray())
				if (St(from)["pieces"]?[id.ToString()] is JsonObject p) { var piece = p.DeepClone().AsObject(); piece.Remove("titan"); pieces.Add(piece); }
			var items = new JsonObject { ["resources"] = cmd["resources"]?.DeepClone() ?? new JsonObject(), ["artifacts"] = cmd["artifacts"]?.DeepClone() ?? new JsonObject(), ["pieces"] = pieces };
			Send(from, "p2p", cmd["to"].ToString(), "item", Uri.UnescapeDataString((string)cmd["text"] ?? ""), items);
			Store();
		}

		void Push(string playerId, string channel, string type, JsonNode data)
		{
			WebSocket ws;
			lock (_sockets) _sockets.TryGetValue(playerId, out ws);
			if (ws != null) _ = Send(ws, new JsonObject { ["channel"] = channel, ["type"] = type, ["data"] = data });
		}

		async Task Send(WebSocket ws, JsonNode msg)
		{
			SemaphoreSlim gate;
			lock (_gates) if (!_gates.TryGetValue(ws, out gate)) _gates[ws] = gate = new SemaphoreSlim(1);
			await gate.WaitAsync();
			try { if (ws.State == WebSocketState.Open) await ws.SendAsync(Encoding.UTF8.GetBytes(msg.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None); }
			catch (WebSocketException) { }
			finally { gate.Release(); }
		}

		// chat: "log" answers the rooms' recent lines; a line to "global" or "alliance" is kept and sent to the room's other players, and echoed to its writer
		JsonNode Chat(string playerId, JsonObject msg)
		{
			string channel = (string)msg["channel"], type = (string)msg["type"];
			lock (_lock)
			{
				if (channel == "push_notification") return null;
				// a message the server does not know is refused, as the commands server does
				if (channel != "chat") return new JsonObject { ["status"] = "error", ["error"] = "unknown message" };
				if (!_players.ContainsKey(playerId)) return null;
				string aid = AllianceOf(playerId), allianceRoom = "alliance_" + aid;
				var rooms = _world["chat"].AsObject();
				if (type == "log")
					return new JsonObject { ["channel"] = channel, ["type"] = type, ["data"] = new JsonObject { ["global"] = rooms["global"]?.DeepClone() ?? new JsonArray(), ["alliance"] = aid == "0" ? new JsonArray() : rooms[allianceRoom]?.DeepClone() ?? new JsonArray() } };
				if (type != "global" && (type != "alliance" || aid == "0")) return null;
				string key = type == "global" ? "global" : allianceRoom;
				var line = new JsonObject { ["player"] = int.Parse(playerId), ["name"] = Name(playerId), ["icon"] = Icon(playerId), ["text"] = (string)msg["data"]?["text"] ?? "", ["ts"] = Now };
				var room = rooms[key] as JsonArray ?? (JsonArray)(rooms[key] = new JsonArray());
				room.Add(line);
				if (room.Count > 100) room.RemoveAt(0);
				Store();
				List<string> to;
				lock (_sockets) to = _sockets.Keys.Where(id => id != playerId && (type == "global" || AllianceOf(id) == aid)).ToList();
				foreach (string id in to) Push(id, channel, type, line.DeepClone());
				return new JsonObject { ["channel"] = channel, ["type"] = type, ["data"] = line.DeepClone() };
			}
		}
	}
}
