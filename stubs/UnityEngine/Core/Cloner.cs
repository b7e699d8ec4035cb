// Stand-in for the Unity engine (UnityEngine.dll): the deep copy behind Instantiate, following Unity's serialization rules.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Skip = new object();

		// Copies src and its children into a detached hierarchy (no scripts run), then copies the components' fields.
		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var pairs = new List<(Component, Component)>();
			var go = Structure(src, null, map, pairs);
			foreach (var (s, d) in pairs) CopyFields(s, d, s.GetType(), map, 0);
			return go;
		}

		static GameObject Structure(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = PlayerLoop.Asset(() => new GameObject(src.name));
			go.active = src.active;
			go.layer = src.layer;
			go.tag = src.tag;
			if (src.transform is RectTransform) go.Add(typeof(RectTransform), false);
			go.transform.CopyLocal(src.transform);
			go.transform._parent = parent;
			parent?.children.Add(go.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var d = go.Add(c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
				map[c] = d;
				pairs.Add((c, d));
			}
			foreach (var t in src.transform.children) Structure(t.gameObject, go.transform, map, pairs);
			return go;
		}

		static bool Core(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (var t = type; t != null && !Core(t); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
					var v = Copy(f.GetValue(src), map, engine, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		// A copy of a field value as Unity's serializer makes it; Skip leaves the new instance's own value.
		static object Copy(object v, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Events.UnityEventBase ev)
			{
				var r = (Events.UnityEventBase)Activator.CreateInstance(t, true);
				foreach (var (target, m, arg) in ev.persistent) r.AddPersistentListener(map.TryGetValue(target, out var mt) ? mt : target, m, arg is Object ao && map.TryGetValue(ao, out var ma) ? ma : arg);
				return r;
			}
			// Nesting stops a few levels sooner than in Unity, whose serializer allows ten levels
			// of by-value classes; deeper values keep what the new instance already holds.
			if (depth > 7) return Skip;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Unwrap(Copy(a.GetValue(i), map, engine, depth + 1)), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) r.Add(Unwrap(Copy(e, map, engine, depth + 1)));
				return r;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && t.GetConstructor(Type.EmptyTypes) != null && t.Namespace?.StartsWith("System") != true)
			{
				var r = Activator.CreateInstance(t);
				CopyFields(v, r, t, map, depth + 1);
				return r;
			}
			return engine ? v : Skip;
		}

		static object Unwrap(object v) => v == Skip ? null : v;
	}
}
