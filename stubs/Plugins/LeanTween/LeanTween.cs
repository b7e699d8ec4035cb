// Stand-in for the LeanTween tweening plug-in: tweens stepped each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only these curves exist here. LeanTween's own LeanTweenType has more, such as easeInQuad, the
/// Sine kinds, punch and easeSpring.
/// </summary>
public enum LeanTweenType
{
	linear, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutQuart, easeInOutQuart,
	easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInBack, easeOutBack, easeOutBounce, easeOutElastic
}

// Penner's easing curves by name ("easeIn"/"easeOut"/"easeInOut" + kind), shared with the iTween stand-in.
static class Easing
{
	static float In(string k, float t)
	{
		switch (k)
		{
			case "Quad": return t * t;
			case "Cubic": return t * t * t;
			case "Quart": return t * t * t * t;
			case "Expo": return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
			case "Circ": return 1 - Mathf.Sqrt(1 - t * t);
			case "Back": return 2.70158f * t * t * t - 1.70158f * t * t;
			case "Bounce": return 1 - BounceOut(1 - t);
			case "Elastic": return t <= 0 ? 0 : t >= 1 ? 1 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((10 * t - 10.75f) * 2 * Mathf.PI / 3);
		}
		return t;
	}

	static float BounceOut(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + .75f;
		if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f;
		return 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f;
	}

	public static float Eval(string name, float t)
	{
		if (name.StartsWith("easeInOut")) { string k = name.Substring(9); return t < .5f ? In(k, 2 * t) / 2 : 1 - In(k, 2 - 2 * t) / 2; }
		if (name.StartsWith("easeOut")) return 1 - In(name.Substring(7), 1 - t);
		if (name.StartsWith("easeIn")) return In(name.Substring(6), t);
		return t;
	}
}

// The alpha of an object: its CanvasGroup if it has one, else every UI graphic and renderer in it and its children.
static class Fade
{
	public static (Func<float>, Action<float>) Of(GameObject go)
	{
		var cg = go.GetComponent<CanvasGroup>();
		if (cg != null) return (() => cg.alpha, a => cg.alpha = a);
		var gs = go.GetComponentsInChildren<Graphic>(true);
		var rs = go.GetComponentsInChildren<Renderer>(true);
		return (() => gs.Length > 0 ? gs[0].color.a : rs.Length > 0 ? rs[0].material.color.a : 1, a =>
		{
			foreach (var g in gs) { var c = g.color; c.a = a; g.color = c; }
			foreach (var r in rs) { var c = r.material.color; c.a = a; r.material.color = c; }
		});
	}
}

public class LTDescr
{
	public Action onComplete;
	public bool useEstimatedTime;
	internal GameObject go;
	internal bool hasGo, dead, started, hasFrom;
	internal float time, passed, delay;
	internal Vector3 from, to;
	internal Func<Vector3> get;
	internal Action<Vector3> set;
	string ease = "linear";
	int loops, loopType, dir = 1; // loopType: 0 once, 1 clamp, 2 ping-pong; loops -1 = forever
	internal Action<object> onCompleteObj;
	object onCompleteParam;
	Action<Vector3> onUpdateVector3;
	bool destroyOnComplete;

	public LTDescr setEase(LeanTweenType e) { ease = e.ToString(); return this; }
	public LTDescr setDelay(float d) { delay = d; return this; }
	public LTDescr setUseEstimatedTime(bool b) { useEstimatedTime = b; return this; }
	public LTDescr setFrom(float f) { from = new Vector3(f, 0, 0); hasFrom = true; return this; }
	public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
	public LTDescr setOnCompleteParam(object p) { onCompleteParam = p; return this; }
	public LTDescr setOnUpdateVector3(Action<Vector3> a) { onUpdateVector3 = a; return this; }
	public LTDescr setDestroyOnComplete(bool b) { destroyOnComplete = b; return this; }
	public LTDescr setLoopCount(int n) { loops = n; return this; }
	public LTDescr setLoopClamp() { loopType = 1; if (loops == 0) loops = -1; return this; }
	public LTDescr setLoopPingPong() { loopType = 2; if (loops == 0) loops = -1; return this; }

	// Advances the tween; false once it is over (finished, cancelled or its object destroyed).
	internal bool Step()
	{
		if (dead || hasGo && go == null) return false;
		float dt = useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0) { delay -= dt; if (delay > 0) return true; dt = -delay; }
		if (!started) { started = true; if (!hasFrom && get != null) from = get(); }
		passed += dt;
		float r = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
		var v = from + (to - from) * Easing.Eval(ease, dir > 0 ? r : 1 - r);
		set?.Invoke(v);
		onUpdateVector3?.Invoke(v);
		if (r < 1) return true;
		if (loopType > 0 && loops != 0 && (loops < 0 || --loops > 0))
		{
			passed = 0;
			if (loopType == 2) dir = -dir;
			return true;
		}
		dead = true;
		onComplete?.Invoke();
		onCompleteObj?.Invoke(onCompleteParam);
		if (destroyOnComplete && hasGo) UnityEngine.Object.Destroy(go);
		return false;
	}
}

// setOnComplete(Action<object>) as an extension, so that `setOnComplete(delegate { ... })` picks the Action one, not an ambiguity.
public static class LTDescrParamComplete
{
	public static LTDescr setOnComplete(this LTDescr d, Action<object> a) { d.onCompleteObj = a; return d; }
}

public static class LeanTween
{
	class Runner : MonoBehaviour
	{
		internal readonly List<LTDescr> tweens = new List<LTDescr>();
		void Update()
		{
			foreach (var t in tweens.ToArray())
				if (!t.dead && !t.Step()) { t.dead = true; tweens.Remove(t); }
		}
	}

	static Runner runner;

	static LTDescr Add(GameObject go, float time, Vector3 to, Func<Vector3> get, Action<Vector3> set)
	{
		if (runner == null)
		{
			var g = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(g);
			runner = g.AddComponent<Runner>();
		}
		var d = new LTDescr { go = go, hasGo = go != null, time = time, to = to, get = get, set = set };
		runner.tweens.Add(d);
		return d;
	}

	static LTDescr Tr(Transform t, Vector3 to, float time, Func<Transform, Vector3> get, Action<Transform, Vector3> set) =>
		Add(t.gameObject, time, to, () => get(t), v => set(t, v));

	public static LTDescr move(GameObject go, Vector3 to, float time) => Tr(go.transform, to, time, t => t.position, (t, v) => t.position = v);
	public static LTDescr move(RectTransform rt, Vector3 to, float time) =>
		Add(rt.gameObject, time, to, () => rt.anchoredPosition3D, v => rt.anchoredPosition3D = v);
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Tr(go.transform, to, time, t => t.localPosition, (t, v) => t.localPosition = v);
	public static LTDescr moveLocalX(GameObject go, float x, float time) =>
		Tr(go.transform, new Vector3(x, 0, 0), time, t => t.localPosition, (t, v) => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z));
	public static LTDescr moveLocalY(GameObject go, float y, float time) =>
		Tr(go.transform, new Vector3(0, y, 0), time, t => t.localPosition, (t, v) => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z));

	// The path runs through pts[1]..pts[n-2]; the ends are control points (Catmull-Rom).
	public static LTDescr moveSpline(GameObject go, Vector3[] pts, float time) =>
		Tr(go.transform, Vector3.right, time, t => Vector3.zero, (t, v) => t.position = Spline(pts, Mathf.Clamp01(v.x)));

	static Vector3 Spline(Vector3[] p, float u)
	{
		int n = p.Length - 3;
		if (n < 1) return p[0] + (p[p.Length - 1] - p[0]) * u;
		int i = Math.Min((int)(u * n), n - 1);
		u = u * n - i;
		Vector3 a = p[i], b = p[i + 1], c = p[i + 2], d = p[i + 3];
		return .5f * (2 * b + (c - a) * u + (2 * a - 5 * b + 4 * c - d) * (u * u) + (3 * b - a - 3 * c + d) * (u * u * u));
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time) => Tr(go.transform, to, time, t => t.localScale, (t, v) => t.localScale = v);
	public static LTDescr scale(RectTransform rt, Vector3 to, float time) => scale(rt.gameObject, to, time);
	public static LTDescr scaleX(GameObject go, float x, float time) =>
		Tr(go.transform, new Vector3(x, 0, 0), time, t => t.localScale, (t, v) => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z));
	public static LTDescr scaleZ(GameObject go, float z, float time) =>
		Tr(go.transform, new Vector3(0, 0, z), time, t => t.localScale, (t, v) => t.localScale = new Vector3(t.localScale.x, t.localScale.y, v.z));

	public static LTDescr rotate(GameObject go, Vector3 to, float time) => Tr(go.transform, to, time, t => t.eulerAngles, (t, v) => t.eulerAngles = v);
	public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) => Tr(go.transform, to, time, t => t.localEulerAngles, (t, v) => t.localEulerAngles = v);
	public static LTDescr rotateAround(GameObject go, Vector3 axis, float degrees, float time)
	{
		var start = Quaternion.identity;
		return Tr(go.transform, new Vector3(degrees, 0, 0), time, t => { start = t.localRotation; return Vector3.zero; },
			(t, v) => t.localRotation = start * Quaternion.AngleAxis(v.x, axis));
	}

	public static LTDescr alpha(GameObject go, float to, float time)
	{
		var (get, set) = Fade.Of(go);
		return Add(go, time, new Vector3(to, 0, 0), () => new Vector3(get(), 0, 0), v => set(v.x));
	}
	public static LTDescr alpha(RectTransform rt, float to, float time) => alpha(rt.gameObject, to, time);

	public static LTDescr color(GameObject go, Color to, float time)
	{
		var r = go.GetComponent<Renderer>();
		return Add(go, time, new Vector3(to.r, to.g, to.b), () => { var c = r.material.color; return new Vector3(c.r, c.g, c.b); },
			v => r.material.color = new Color(v.x, v.y, v.z, to.a));
	}

	public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time) =>
		Add(go, time, new Vector3(to, 0, 0), () => new Vector3(from, 0, 0), v => onUpdate(v.x));

	public static LTDescr delayedCall(float delay, Action callback) => Add(null, delay, Vector3.zero, null, null).setOnComplete(callback);

	public static void cancel(GameObject go)
	{
		if (runner == null) return;
		foreach (var t in runner.tweens) if ((object)t.go == go) t.dead = true;
		runner.tweens.RemoveAll(t => t.dead);
	}
}
