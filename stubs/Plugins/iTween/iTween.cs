// Stand-in for the iTween plug-in: each tween is an iTween component on its object that moves the value over frames, then sends "oncomplete".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only five ease types are declared here; iTween itself offers many more, such as spring,
	/// bounce and the sine and cubic families.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeInOutQuad, easeOutExpo, easeOutElastic }

	string kind, ease;
	float time, delay, passed;
	bool realtime, done;
	Hashtable args;
	Func<iTween, Action<float>> init;
	Action<float> apply;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	static float F(Hashtable h, string k, float d) => h.Contains(k) ? Convert.ToSingle(h[k]) : d;

	// A new tween of a kind replaces the one of that kind already on the object, as iTween does.
	static void Launch(GameObject go, Hashtable h, string kind, Func<iTween, Action<float>> init, string ease = null)
	{
		foreach (var o in go.GetComponents<iTween>()) if (o.kind == kind) o.Kill();
		var t = go.AddComponent<iTween>();
		t.kind = kind; t.args = h; t.init = init;
		t.time = F(h, "time", 1);
		t.delay = F(h, "delay", 0);
		t.realtime = h["ignoretimescale"] is bool b && b;
		t.ease = ease ?? (h.Contains("easetype") ? h["easetype"].ToString() : "easeOutExpo");
	}

	static void Vec(GameObject go, Hashtable h, string kind, Func<Vector3> get, Action<Vector3> set, Vector3 to) => Launch(go, h, kind, t =>
	{
		var from = get();
		if (h.Contains("speed")) t.time = (to - from).magnitude / F(h, "speed", 1);
		return r => set(from + (to - from) * r);
	});

	void Kill() { done = true; Destroy(this); }

	void Update()
	{
		if (done) return;
		float dt = realtime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; }
		if (apply == null) apply = init(this);
		passed += dt;
		float r = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
		apply(Easing.Eval(ease, r));
		if (r < 1) return;
		Kill();
		// Only oncomplete is honoured: iTween's onstart, onupdate and looptype keys are ignored by
		// this stub, so a tween never loops or ping-pongs.
		if (args["oncomplete"] is string m)
			(args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(m, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	public static void Stop(GameObject go) { foreach (var o in go.GetComponents<iTween>()) o.Kill(); }

	public static void MoveTo(GameObject go, Hashtable h)
	{
		var tr = go.transform;
		if (h["islocal"] is bool b && b) Vec(go, h, "move", () => tr.localPosition, v => tr.localPosition = v, (Vector3)h["position"]);
		else Vec(go, h, "move", () => tr.position, v => tr.position = v, (Vector3)h["position"]);
	}

	public static void ScaleTo(GameObject go, Hashtable h) { var tr = go.transform; Vec(go, h, "scale", () => tr.localScale, v => tr.localScale = v, (Vector3)h["scale"]); }
	public static void ScaleTo(GameObject go, Vector3 scale, float time) => ScaleTo(go, Hash("scale", scale, "time", time));
	public static void ScaleFrom(GameObject go, Hashtable h)
	{
		var tr = go.transform;
		var to = tr.localScale;
		tr.localScale = (Vector3)h["scale"];
		Vec(go, h, "scale", () => tr.localScale, v => tr.localScale = v, to);
	}

	public static void RotateBy(GameObject go, Vector3 amount, float time)
	{
		var tr = go.transform;
		Launch(go, Hash("time", time), "rotate", t => { var from = tr.localEulerAngles; return r => tr.localEulerAngles = from + amount * (360 * r); });
	}

	public static void FadeTo(GameObject go, Hashtable h)
	{
		var (get, set) = Fade.Of(go);
		float to = F(h, "alpha", 0);
		Launch(go, h, "color", t => { float from = get(); return r => set(from + (to - from) * r); });
	}
	public static void FadeTo(GameObject go, float alpha, float time) => FadeTo(go, Hash("alpha", alpha, "time", time));
	public static void FadeFrom(GameObject go, Hashtable h)
	{
		var (get, set) = Fade.Of(go);
		float to = get();
		set(F(h, "alpha", 0));
		var h2 = (Hashtable)h.Clone();
		h2["alpha"] = to;
		FadeTo(go, h2);
	}

	// Punch: a decaying swing that ends where it started; shake: random jitter that dies out.
	public static void PunchScale(GameObject go, Vector3 amount, float time)
	{
		var tr = go.transform;
		Launch(go, Hash("time", time), "punchscale", t => { var from = tr.localScale; return r => tr.localScale = from + amount * (Mathf.Sin(r * Mathf.PI * 6) * (1 - r)); }, "linear");
	}

	public static void ShakePosition(GameObject go, Vector3 amount, float time)
	{
		var tr = go.transform;
		Launch(go, Hash("time", time), "shakeposition", t => { var from = tr.position; return r => tr.position = from + Shake(amount, r); }, "linear");
	}

	public static void ShakeRotation(GameObject go, Hashtable h)
	{
		var tr = go.transform;
		var amount = new Vector3(F(h, "x", 0), F(h, "y", 0), F(h, "z", 0));
		Launch(go, h, "shakerotation", t => { var from = tr.localEulerAngles; return r => tr.localEulerAngles = from + Shake(amount, r); }, "linear");
	}

	static Vector3 Shake(Vector3 a, float r) => r >= 1 ? Vector3.zero
		: new Vector3(a.x * UnityEngine.Random.Range(-1f, 1f), a.y * UnityEngine.Random.Range(-1f, 1f), a.z * UnityEngine.Random.Range(-1f, 1f)) * (1 - r);
}
