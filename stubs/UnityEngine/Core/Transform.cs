// Stand-in for the Unity engine (UnityEngine.dll): Transform and RectTransform, a simple position/rotation/scale hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		public bool hasChanged { get; set; } = true;
		public Vector3 localPosition { get => lp; set { lp = value; hasChanged = true; } }
		public Quaternion localRotation { get => lr; set { lr = value; hasChanged = true; } }
		public Vector3 localScale { get => ls; set { ls = value; hasChanged = true; } }

		internal Transform() { }

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			Link(p);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			gameObject.Refresh();
		}

		// Moves this transform under p (null = scene root) without touching its local values or scripts.
		internal void Link(Transform p)
		{
			var go = gameObject;
			go.inScene = (p ?? this).root.gameObject.inScene;
			if (_parent != null) Drop(_parent.children, this);
			else Drop(PlayerLoop.roots, go);
			_parent = p;
			if (p != null) p.children.Add(this);
			else if (go.inScene && !go.destroyed) PlayerLoop.roots.Add(go);
		}

		internal virtual void CopyLocal(Transform old) { localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale; }

		// Takes the place of old, the transform this one replaces on its GameObject.
		internal void Take(Transform old)
		{
			CopyLocal(old);
			_parent = old._parent; children = old.children;
			foreach (var c in children) c._parent = this;
			if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
		}

		public int GetSiblingIndex() => _parent != null ? _parent.children.IndexOf(this) : PlayerLoop.roots.IndexOf(gameObject);
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, whereas Unity reorders root objects within
			// the scene.
			if (_parent == null) return;
			var s = _parent.children;
			Drop(s, this);
			s.Insert(System.Math.Clamp(index, 0, s.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }
		public bool IsChildOf(Transform p) => this == p || (_parent != null && _parent.IsChildOf(p));

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : Q.Mul(_parent.rotation, localRotation);
			set => localRotation = _parent == null ? value : Q.Mul(Q.Inv(_parent.rotation), value);
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies the local scales up the chain and leaves rotation out, so under a rotated
		/// parent with non-uniform scale this can differ from Unity, which takes that rotation into
		/// account.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale, p = _parent == null ? Vector3.one : _parent.lossyScale;
				return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
			}
		}
		public Vector3 forward => Q.Rot(rotation, Vector3.forward);
		public Vector3 right => Q.Rot(rotation, Vector3.right);
		public Vector3 up => Q.Rot(rotation, Vector3.up);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = localScale, v = localPosition + Q.Rot(localRotation, new Vector3(p.x * s.x, p.y * s.y, p.z * s.z));
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = localScale, v = Q.Rot(Q.Inv(localRotation), (_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position = position + (relativeTo == Space.Self ? Q.Rot(rotation, translation) : translation);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var r = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = Q.Mul(localRotation, r);
			else rotation = Q.Mul(r, rotation);
		}
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.x != 0 || d.y != 0 || d.z != 0) rotation = Q.Look(d, worldUp);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);

		internal RectTransform() { }

		internal override void CopyLocal(Transform old)
		{
			base.CopyLocal(old);
			if (old is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
		}

		Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
		Vector2 Size
		{
			get { var pr = ParentRect; return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * pr.width, sizeDelta.y + (anchorMax.y - anchorMin.y) * pr.height); }
		}
		public Rect rect { get { var s = Size; return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }

		// The point in the parent the anchored position is measured from.
		Vector2 AnchorRef
		{
			get
			{
				var pr = ParentRect;
				float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
				return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
			}
		}
		public Vector2 anchoredPosition
		{
			get { var a = AnchorRef; var p = localPosition; return new Vector2(p.x - a.x, p.y - a.y); }
			set { var a = AnchorRef; localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}
		public Vector2 offsetMin
		{
			get { var a = anchoredPosition; return new Vector2(a.x - sizeDelta.x * pivot.x, a.y - sizeDelta.y * pivot.y); }
			set
			{
				var o = offsetMin; float dx = value.x - o.x, dy = value.y - o.y; var a = anchoredPosition;
				sizeDelta = new Vector2(sizeDelta.x - dx, sizeDelta.y - dy);
				anchoredPosition = new Vector2(a.x + dx * (1 - pivot.x), a.y + dy * (1 - pivot.y));
			}
		}
		public Vector2 offsetMax
		{
			get { var a = anchoredPosition; return new Vector2(a.x + sizeDelta.x * (1 - pivot.x), a.y + sizeDelta.y * (1 - pivot.y)); }
			set
			{
				var o = offsetMax; float dx = value.x - o.x, dy = value.y - o.y; var a = anchoredPosition;
				sizeDelta = new Vector2(sizeDelta.x + dx, sizeDelta.y + dy);
				anchoredPosition = new Vector2(a.x + dx * pivot.x, a.y + dy * pivot.y);
			}
		}
	}

	// Quaternion arithmetic the hierarchy needs, on the Math stand-in's fields.
	static class Q
	{
		public static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static Vector3 Rot(Quaternion q, Vector3 v)
		{
			var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inv(q));
			return new Vector3(r.x, r.y, r.z);
		}
		public static Quaternion Look(Vector3 f, Vector3 up)
		{
			f = N(f);
			var r = N(Cross(up, f));
			if (r.x == 0 && r.y == 0 && r.z == 0) r = Vector3.right;
			var u = Cross(f, r);
			float m00 = r.x, m11 = u.y, m22 = f.z, t = m00 + m11 + m22;
			if (t > 0) { float s = (float)System.Math.Sqrt(t + 1) * 2; return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
			if (m00 > m11 && m00 > m22) { float s = (float)System.Math.Sqrt(1 + m00 - m11 - m22) * 2; return new Quaternion(s / 4, (r.y + u.x) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
			if (m11 > m22) { float s = (float)System.Math.Sqrt(1 + m11 - m00 - m22) * 2; return new Quaternion((r.y + u.x) / s, s / 4, (u.z + f.y) / s, (f.x - r.z) / s); }
			{ float s = (float)System.Math.Sqrt(1 + m22 - m00 - m11) * 2; return new Quaternion((f.x + r.z) / s, (u.z + f.y) / s, s / 4, (r.y - u.x) / s); }
		}
		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		static Vector3 N(Vector3 v)
		{
			float l = (float)System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return l == 0 ? v : new Vector3(v.x / l, v.y / l, v.z / l);
		}
	}
}
