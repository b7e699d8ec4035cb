// Stand-in for the Unity engine (UnityEngine.dll): GameObject, Component and Behaviour with activation and component look-ups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, inScene, dontDestroy;
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity rejects a tag that is not defined in
		/// the project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// This compares plain strings, so an undefined tag just gives false, unlike Unity, which
		/// reports an error for it.
		/// </summary>
		public bool CompareTag(string tag) => this.tag == tag;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			inScene = !PlayerLoop.assetMode;
			Add(typeof(Transform), false);
			if (inScene) PlayerLoop.roots.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy);
		internal bool ActiveChain => active && (transform.parent == null || transform.parent.gameObject.ActiveChain);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Refresh();
		}

		// Brings every script of this hierarchy in line with its activation (Awake, OnEnable, OnDisable).
		internal void Refresh()
		{
			foreach (var c in components.ToArray()) (c as MonoBehaviour)?.Refresh();
			foreach (var t in transform.children.ToArray()) if (!t.gameObject.destroyed) t.gameObject.Refresh();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Add(componentType, true);

		internal Component Add(Type type, bool live)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			if (c is Transform nt)
			{
				if (components.Count == 0) { components.Add(c); return c; }
				var old = transform;
				if (old.GetType() == type) return old;
				nt.Take(old);
				components[0] = nt;
				return nt;
			}
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				PlayerLoop.behaviours.Add(mb);
				if (live) mb.Refresh();
			}
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
		public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.ActiveChain) r.AddRange(t.gameObject.components.OfType<T>());
			return r.ToArray();
		}

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (var t in transform.children.ToArray())
				foreach (var g in t.gameObject.Tree(includeInactive)) yield return g;
		}

		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split('/');
			var starts = name.StartsWith("/") ? PlayerLoop.roots.ToList() : PlayerLoop.AllObjects;
			foreach (var g in starts)
			{
				if (g.name != parts[0] || g.destroyed) continue;
				var t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that matches nothing gives an empty array in this stub, whereas Unity throws when
		/// the tag is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.AllObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (var c in components.OfType<MonoBehaviour>().ToArray())
				{
					var m = MonoBehaviour.FindMethod(c.GetType(), methodName, -1);
					if (m == null) continue;
					found = true;
					MonoBehaviour.Run(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }));
				}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal void Kill()
		{
			if (destroyed) return;
			foreach (var t in transform.children.ToArray()) t.gameObject.Kill();
			foreach (var c in components.Skip(1).Reverse().ToArray()) c.Kill();
			destroyed = transform.destroyed = true;
			transform.Link(null);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string tag) => gameObject.tag == tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);

		internal virtual void Kill()
		{
			destroyed = true;
			Drop(gameObject.components, this);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; (this as MonoBehaviour)?.Refresh(); }
		}
		public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
	}
}
