// Stand-in for the Unity engine (UnityEngine.dll): Resources and TextAsset, reading the game's data files under src/Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
		public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
	}

	public static class Resources
	{
		public static readonly Dictionary<string, Func<Object>> prefabBuilders = new Dictionary<string, Func<Object>>();
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		// The Resources folder: UNITY_RESOURCES_PATH, else src/Assets/Resources above the current or the program's folder.
		public static string Root
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						var r = Path.Combine(d.FullName, "src", "Assets", "Resources");
						if (Directory.Exists(r)) return r;
					}
				return null;
			}
		}

		static string FindFile(string path)
		{
			var dir = Path.Combine(Root ?? "", Path.GetDirectoryName(path) ?? "");
			return Root == null || !Directory.Exists(dir) ? null : Directory.EnumerateFiles(dir)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta"));
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (cache.TryGetValue((path, systemTypeInstance), out var hit) && hit) return hit;
			Object r = null;
			string file;
			// A path with no builder and no readable file gives a blank Placeholder for any type
			// other than Object and TextAsset, and a file is read only as a TextAsset; Unity
			// returns null for an asset it cannot load.
			if (prefabBuilders.TryGetValue(path, out var build)) r = PlayerLoop.Asset(build);
			else if ((file = FindFile(path)) != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				r = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			else if (systemTypeInstance != typeof(Object) && systemTypeInstance != typeof(TextAsset))
				r = Placeholder(Path.GetFileName(path), systemTypeInstance);
			if (r is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) r = go.GetComponent(systemTypeInstance);
			if (r != null && !systemTypeInstance.IsInstanceOfType(r)) r = null;
			return cache[(path, systemTypeInstance)] = r;
		}

		// A blank stand-in for art or a prefab that does not exist here.
		static Object Placeholder(string name, Type type) => PlayerLoop.Asset<Object>(() =>
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name);
				return type == typeof(GameObject) ? go : go.GetComponent(type) ?? go.AddComponent(type);
			}
			if (type.IsAbstract) return null;
			var o = type == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		});

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var dir = Path.Combine(Root ?? "", path);
			var files = Root != null && Directory.Exists(dir) ? Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
			var names = files.Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
				.Concat(prefabBuilders.Keys.Where(k => k.StartsWith(path.TrimEnd('/') + "/")));
			return names.Distinct().Select(n => Load(n, systemTypeInstance)).Where(o => o != null).ToArray();
		}

		/// <summary>
		/// Finishes at once and frees nothing in this stub, and UnloadAsset below has an empty
		/// body, while Unity actually releases the memory.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
