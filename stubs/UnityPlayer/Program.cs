// Stand-in for the Unity player: starts the game-server stand-in, loads scene 0, runs the frame loop and takes typed input.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class Program
	{
		const string Usage = "commands: frames N | click PATH | type PATH TEXT | tree [PATH] | pause [SECONDS] | scene | quit";

		public static int Main(string[] args)
		{
			string data = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "playerdata", script = null, state = null;
			bool server = true;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data": data = args[++i]; break;
					case "--script": script = args[++i]; break;
					case "--state": state = args[++i]; break;
					case "--no-server": server = false; break;
					default: Console.Error.WriteLine("usage: UnityPlayer [--data DIR] [--script FILE] [--state FILE] [--no-server]"); return 2;
				}
			}
			using (var game = Start(Path.GetFullPath(data), server, state))
			{
				TextReader input = script != null ? new StreamReader(script) : Console.In;
				Console.WriteLine(Usage);
				string line;
				while ((line = input.ReadLine()) != null)
				{
					if (script != null) Console.WriteLine("> " + line);
					if (!Execute(line.Trim(), Console.Out)) break;
				}
			}
			return 0;
		}

		// Points the game at its data folder and (unless told not to) at a local game server, then loads scene 0.
		public static IDisposable Start(string data, bool server = true, string state = null)
		{
			Directory.CreateDirectory(data);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
			GameServer.Server gameServer = null;
			if (server)
			{
				gameServer = new GameServer.Server(Path.Combine(data, "server"), Resources.Root, state == null ? null : Path.GetFullPath(state));
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", gameServer.Url);
			}
			SceneManager.buildScenes = Scenes.BuildOrder;
			SceneManager.sceneBuilder = Scenes.Build;
			SceneManager.LoadScene(0);
			PlayerLoop.RunFrame();
			return gameServer;
		}

		public static bool Execute(string line, TextWriter output)
		{
			string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			switch (words[0])
			{
				case "frames":
					int n = words.Length > 1 ? int.Parse(words[1]) : 1;
					// Frames last their real time, as on a device, so replies from the server arrive between them.
					var next = DateTime.UtcNow;
					for (int i = 0; i < n; i++)
					{
						PlayerLoop.RunFrame();
						next += TimeSpan.FromSeconds(PlayerLoop.frameStep);
						if (next > DateTime.UtcNow) System.Threading.Thread.Sleep(next - DateTime.UtcNow);
					}
					break;
				case "click":
					output.WriteLine(Find(line.Substring(6).Trim()) == null ? "no such active object" : Click(line.Substring(6).Trim()) ? "clicked" : "tapped (nothing there handles a click)");
					break;
				case "type":
					var field = Find(words.Length > 1 ? words[1] : "")?.GetComponent<InputField>();
					// A slider takes the value (its onValueChanged follows, as a drag's would).
					var slider = Find(words.Length > 1 ? words[1] : "")?.GetComponent<Slider>();
					if (slider != null)
					{
						if (float.TryParse(words.Length > 2 ? words[2] : "", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value)) slider.value = value;
						else output.WriteLine("a slider takes a number");
						break;
					}
					if (field == null) { output.WriteLine("no active input field there"); break; }
					field.text = words.Length > 2 ? words[2] : "";
					field.DeactivateInputField();
					break;
				case "tree":
					var top = words.Length > 1 ? Find(line.Substring(5).Trim()) : null;
					foreach (var root in top != null ? new[] { top } : PlayerLoop.Roots.ToArray()) Print(root, 0, output);
					break;
				case "pause":
					// The app goes to the background (the OS pauses it: no frames run) and comes back SECONDS later, as Unity's OnApplicationPause tells it.
					var away = TimeSpan.FromSeconds(words.Length > 1 ? double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 0);
					PlayerLoop.ApplicationPause(true);
					System.Threading.Thread.Sleep(away);
					PlayerLoop.ApplicationPause(false);
					break;
				case "scene":
					output.WriteLine(SceneManager.GetActiveScene().name);
					break;
				case "quit":
					return false;
				default:
					output.WriteLine(Usage);
					break;
			}
			return true;
		}

		// A path is a chain of object names from a root ("Canvas/Panel/Button"); a name alone finds the first active object so named.
		// "a/b#2/c": b#2 is the third active child of a named b (a prefab's copies share their name).
		public static GameObject Find(string path)
		{
			var parts = path.Split('/').Select(p => p.Split('#')).ToArray();
			// an active object of the first name, then below it the active child of each name (a closed copy may share it)
			foreach (var root in PlayerLoop.AllObjects.Where(g => g.name == parts[0][0] && g.activeInHierarchy).ToList())
			{
				var go = root;
				foreach (var s in parts.Skip(1))
					go = go?.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == s[0] && g.activeInHierarchy).ElementAtOrDefault(s.Length > 1 ? int.Parse(s[1]) : 0);
				if (go != null) return go;
			}
			return null;
		}

		// A tap: a finger touches the object's screen position (a UI object's position is on the screen, else the main camera
		// projects it), and pointer down, up and click go to the nearest object up the hierarchy that handles each, as Unity's event system does.
		public static bool Click(string path)
		{
			var go = Find(path);
			if (go == null) return false;
			var at = go.transform is RectTransform || Camera.main == null ? go.transform.position : Camera.main.WorldToScreenPoint(go.transform.position);
			Input.Tap(at);
			// What the finger lands on gets Unity's mouse messages too (for 3D objects that scripts click by OnMouseUp...).
			foreach (var m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" }) go.SendMessage(m, SendMessageOptions.DontRequireReceiver);
			// The pointer events go straight to the found object and its parents; Unity's event
			// system sends them to whatever its raycast hits first at that point, so a panel on
			// top would take them.
			var pointer = new PointerEventData(EventSystem.current) { position = at };
			bool handled = false;
			handled |= Send<IPointerDownHandler>(go, h => h.OnPointerDown(pointer));
			handled |= Send<IPointerUpHandler>(go, h => h.OnPointerUp(pointer));
			handled |= Send<IPointerClickHandler>(go, h => h.OnPointerClick(pointer));
			return handled;
		}

		static bool Send<T>(GameObject go, Action<T> call)
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
				if (handlers.Length == 0) continue;
				// Unity's event system logs a handler's exception and goes on.
				foreach (var h in handlers) try { call(h); } catch (Exception e) { Debug.LogException(e); }
				return true;
			}
			return false;
		}

		static void Print(GameObject go, int depth, TextWriter output)
		{
			if (!go.activeInHierarchy) return;
			var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
			var text = go.GetComponent<Text>();
			if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			if (go.GetComponent<Button>() != null) line.Append(" [button]");
			if (go.GetComponent<InputField>() != null) line.Append(" [input]");
			if (go.GetComponent<Toggle>() is Toggle toggle) line.Append(toggle.isOn ? " [on]" : " [off]");
			if (go.GetComponent<Slider>() is Slider slider) line.Append(" [slider ").Append(slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(']');
			output.WriteLine(line);
			foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, output);
		}
	}
}
