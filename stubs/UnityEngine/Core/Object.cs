// Stand-in for the Unity engine (UnityEngine.dll): the base Object (identity, Unity's destroyed-equals-null rule, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string _name;
		internal bool destroyed;

		public string name
		{
			get => this is Component c ? c.gameObject?.name : _name;
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}

		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => id;
		public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object x, Object y) => Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => !Dead(o);

		// Removes x itself from a list (List.Remove would match any destroyed object, as they all equal null).
		internal static void Drop<T>(List<T> list, T x) where T : class
		{
			int i = list.FindIndex(e => ReferenceEquals(e, x));
			if (i >= 0) list.RemoveAt(i);
		}

		public static Object Instantiate(Object original) => Clone(original, null, true, null, null);
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

		static Object Clone(Object original, Transform parent, bool world, Vector3? pos, Quaternion? rot)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = (original as GameObject) ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy._name = original._name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject go = Cloner.CloneTree(src, map);
			go.name = src.name + "(Clone)";
			Transform t = go.transform, st = src.transform;
			Vector3 wp = st.position; Quaternion wr = st.rotation;
			go.inScene = true;
			t.Link(parent);
			if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
			else if (world || parent == null) { t.position = wp; t.rotation = wr; }
			go.Refresh();
			return map[original];
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!Dead(obj)) PlayerLoop.destroyQueue.Add((obj, Time.timeD + t));
		}

		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// allowDestroyingAssets is ignored here, and any other plain Object is simply marked
		/// destroyed, whereas Unity refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (Dead(obj)) return;
			// A Transform is passed over silently here, while Unity logs an error that destroying
			// the transform component is not allowed.
			if (obj is GameObject go) go.Kill();
			else if (obj is Component c && !(c is Transform)) c.Kill();
			else if (!(obj is Transform)) obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = (target as GameObject) ?? (target as Component)?.gameObject;
			// Unity keeps only root objects (a child's call is warned about and does nothing).
			if (go != null && go.transform.parent == null) go.dontDestroy = true;
			else if (go != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => PlayerLoop.AllObjects.Where(g => g.activeInHierarchy)
			.SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.components.Where(type.IsInstanceOfType).ToArray()).ToArray();
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
