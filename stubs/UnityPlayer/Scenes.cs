// Stand-in for the Unity player's scene files: builds each scene the game loads by name, from the game's own classes,
// with their inspector fields filled with blank placeholders of the right type, as Unity would deserialize them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace UnityPlayer
{
	public static class Scenes
	{
		public static readonly string[] BuildOrder = { "LoginScene", "ReloadingScene", "MainMenuSceneAndroid", "TutorialHangarScene", "RadarScene", "BattleEditor", "DefenseEditorAndroid", "AllianceSceneAndroid", "AllianceBattleEditor", "AllianceDefenseEditor" };

		static readonly Assembly game = Assembly.Load("Assembly-CSharp");
		static readonly Assembly engine = typeof(GameObject).Assembly;
		const int MaxDepth = 3;

		public static void Build(string name)
		{
			// Every scene's prefabs are there from the start, as Unity's assets are; the scene's own come last.
			foreach (var other in BuildOrder) Prefabs(other);
			Prefabs(name);
			// The panels and popups MainMenuPanels builds are there in every scene.
			foreach (var p in MainMenuPanels.Prefabs) Resources.prefabBuilders[p.Key] = p.Value;
			// Each scene is a class of this namespace named after it: Objects (a path, then the scripts on it,
			// in the order Unity starts them) and an optional Setup(made) for what the scene file sets beyond placeholders.
			var scene = typeof(Scenes).Assembly.GetType("UnityPlayer." + name);
			if (scene == null)
			{
				Debug.LogWarning("UnityPlayer: no scene named " + name);
				return;
			}
			var roots = new List<GameObject>();
			var made = Make((string[][])scene.GetField("Objects").GetValue(null), roots, name);
			scene.GetMethod("Setup")?.Invoke(null, new object[] { made });
			if (name == "MainMenuSceneAndroid") MainMenuPanels.Setup(made);
			foreach (var root in roots) root.SetActive(true);
		}

		// A prefab built as a scene's objects are (the first is its root), then set up as its inspector holds.
		public static GameObject Prefab(string[][] objects, Action<List<Component>> setup = null)
		{
			var roots = new List<GameObject>();
			var made = Make(objects, roots, objects[0][0]);
			setup?.Invoke(made);
			roots[0].SetActive(true);
			return roots[0];
		}

		// A scene class's Prefabs (path under Resources -> objects, the first being the prefab's root) become prefab builders.
		static void Prefabs(string name)
		{
			// An optional PrefabSetup(path, made) sets what the prefab's inspector holds beyond placeholders.
			var scene = typeof(Scenes).Assembly.GetType("UnityPlayer." + name);
			var prefabs = scene?.GetField("Prefabs")?.GetValue(null) as Dictionary<string, string[][]>;
			foreach (var p in prefabs ?? new Dictionary<string, string[][]>())
				Resources.prefabBuilders[p.Key] = () =>
				{
					var roots = new List<GameObject>();
					var made = Make(p.Value, roots, p.Key);
					scene.GetMethod("PrefabSetup")?.Invoke(null, new object[] { p.Key, made });
					roots[0].SetActive(true);
					return roots[0];
				};
		}

		static List<Component> Make(string[][] objects, List<GameObject> roots, string name)
		{
			var made = new List<Component>();
			foreach (var spec in objects)
			{
				var go = Path(spec[0], roots);
				foreach (var script in spec.Skip(1))
				{
					var type = game.GetType(script) ?? engine.GetType(script);
					if (type == null) { Debug.LogWarning("UnityPlayer: no script " + script + " for " + name); continue; }
					made.Add(go.AddComponent(type));
				}
			}
			foreach (var c in made) Fill(c, made, 0);
			return made;
		}

		// The component of the given type that the scene holds.
		public static T Get<T>(List<Component> made) where T : Component => made.OfType<T>().FirstOrDefault();

		// A button's persistent listener, as the scene file sets it in the inspector.
		// A method of an object is stored as the inspector does (persistent, so a prefab's copies call their own objects).
		public static void OnClick(GameObject button, UnityAction action)
		{
			var click = (button.GetComponent<UnityEngine.UI.Button>() ?? button.AddComponent<UnityEngine.UI.Button>()).onClick;
			if (action.Target is UnityEngine.Object target) click.AddPersistentListener(target, action.Method);
			else click.AddListener(action);
		}

		// A button calling a method that gives back a value (as the inspector may link it), persistent as above.
		public static void OnClick(GameObject button, Func<bool> action) =>
			(button.GetComponent<UnityEngine.UI.Button>() ?? button.AddComponent<UnityEngine.UI.Button>()).onClick.AddPersistentListener((UnityEngine.Object)action.Target, action.Method);

		static GameObject Path(string path, List<GameObject> roots)
		{
			GameObject go = null;
			bool ui = false;
			foreach (var part in path.Split('/'))
			{
				ui |= part.IndexOf("canvas", StringComparison.OrdinalIgnoreCase) >= 0;
				var child = go == null ? roots.FirstOrDefault(r => r.name == part) : go.transform.Find(part)?.gameObject;
				if (child == null)
				{
					child = new GameObject(part);
					// UI objects (a ...canvas... or under one, or under a RectTransform) have a RectTransform.
					if (ui || go?.transform is RectTransform) child.AddComponent<RectTransform>();
					if (go == null) { child.SetActive(false); roots.Add(child); }
					else child.transform.SetParent(go.transform, false);
				}
				go = child;
			}
			return go;
		}

		// The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (var t = type; t != null && t.Assembly != engine && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized)
						yield return f;
		}

		static void Fill(object target, List<Component> made, int depth)
		{
			var owner = (target as Component)?.gameObject;
			foreach (var f in Serialized(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				// A field hidden from the inspector holds no scene reference, only the defaults Unity gives.
				bool references = owner != null && !f.IsDefined(typeof(HideInInspector));
				var value = Placeholder(f.FieldType, f.Name, owner, references, made, depth);
				if (value != null) f.SetValue(target, value);
			}
		}

		static object Placeholder(Type t, string name, GameObject owner, bool references, List<Component> made, int depth)
		{
			name = name.TrimStart('_'); // the inspector shows "_panel" as "Panel": the scene's object is "panel"
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null; // Unity serializes no multi-dimensional arrays
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(UnityEventBase).IsAssignableFrom(t)) return t.IsAbstract ? null : Activator.CreateInstance(t);
			bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (t == typeof(GameObject))
			{
				if (!references) return null;
				return prefab ? PlayerLoop.Asset(() => new GameObject(name)) : Child(owner, name);
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (!references || t.IsAbstract || depth >= MaxDepth) return null;
				var named = prefab ? null : Named(owner, name)?.GetComponent(t);
				if (named != null) return named;
				// A component the owner itself has (a button script's Button, a fader's CanvasGroup, a card's table) is the one it links.
				var own = prefab || typeof(Transform).IsAssignableFrom(t) ? null : owner.GetComponent(t);
				if (own != null) return own;
				var existing = made.FirstOrDefault(t.IsInstanceOfType);
				if (existing != null && !prefab && t.Assembly == game) return existing;
				// Another script of the game is only there when the scene holds it.
				if (t.Assembly == game && !prefab) return null;
				var go = prefab ? PlayerLoop.Asset(() => new GameObject(name)) : Child(owner, name, t.Namespace == "UnityEngine.UI");
				var c = t == typeof(Transform) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
				Fill(c, made, depth + 1);
				return c;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				if (!references || t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
				var asset = (UnityEngine.Object)Activator.CreateInstance(t, true);
				asset.name = name;
				return asset;
			}
			if (t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly == game && depth < MaxDepth && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var value = Activator.CreateInstance(t);
				Fill(value, made, depth + 1);
				return value;
			}
			return null;
		}

		// The nearest object of that name below the owner (the scene's link for a field named after it).
		static GameObject Named(GameObject owner, string name)
		{
			var queue = new Queue<Transform>(new[] { owner.transform });
			while (queue.Count > 0)
				foreach (Transform c in queue.Dequeue())
				{
					if (c.name == name) return c.gameObject;
					queue.Enqueue(c);
				}
			return null;
		}

		// The owner's child of that name: one the scene lists, else a new one (a UI object under a UI object).
		static GameObject Child(GameObject owner, string name, bool ui = false)
		{
			var found = Named(owner, name);
			if (found != null) return found;
			var go = new GameObject(name);
			if (ui || owner.transform is RectTransform) go.AddComponent<RectTransform>();
			go.transform.SetParent(owner.transform, false);
			return go;
		}
	}
}
