// Stands in for the iTween tweening plug-in; written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each launch adds an iTween component that Update drives frame by frame until Kill destroys it,
/// and a static list lets StopByName reach tweens on any object.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	public bool isRunning;
	public LoopType loopType;
	public int repeatCount;

	static readonly List<iTween> tweens = new List<iTween>();

	string method = "", tweenName, onComplete, onUpdate;
	Hashtable args;
	GameObject completeTarget;
	object completeParams;
	EaseType ease = EaseType.easeOutExpo;
	float time, delay, elapsed;
	bool local, paused, stopped;
	int legs;
	float[] from, to;
	Vector3[] path;
	Renderer rend;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "MoveTo", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "RotateTo", args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "RotateBy", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "ScaleTo", args); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, "ScaleBy", args); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, "ColorTo", args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "ValueTo", args); }

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, "PunchScale", Hash("amount", amount, "time", time));
	}

	public static bool HasTweens(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			if (!t.stopped)
				return true;
		return false;
	}

	public static void Stop(GameObject target) { Stop(target, (string)null); }

	// type is the start of the tween's method name: "move", "rotate", "scale", "color", "value", "punch"
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			if (type == null || t.method.StartsWith(type, StringComparison.OrdinalIgnoreCase))
				t.Kill();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (includechildren)
			foreach (Transform child in target.transform)
				Stop(child.gameObject, true);
	}

	public static void StopByName(string name)
	{
		tweens.RemoveAll(t => t == null);
		foreach (iTween t in tweens.ToArray())
			if (t.tweenName == name)
				t.Kill();
	}

	public static void Pause(GameObject target) { SetPaused(target, true); }
	public static void Resume(GameObject target) { SetPaused(target, false); }

	static void SetPaused(GameObject target, bool value)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			t.paused = value;
	}

	static void Launch(GameObject target, string method, Hashtable hash)
	{
		Hashtable a = new Hashtable(hash, StringComparer.OrdinalIgnoreCase);
		// one running tween of a method per object: an identical one is not started, another one ends it
		foreach (iTween running in target.GetComponents<iTween>())
			if (running.isRunning && running.method == method) {
				if (Same(running.args, a))
					return;
				running.Kill();
			}
		iTween t = target.AddComponent<iTween>();
		t.method = method;
		t.args = a;
		t.time = Number(a, "time", 1);
		t.delay = Number(a, "delay", 0);
		if (a["easetype"] is string easeName)
			t.ease = (EaseType)Enum.Parse(typeof(EaseType), easeName, true);
		else if (a["easetype"] != null)
			t.ease = (EaseType)Convert.ToInt32(a["easetype"]);
		if (a["looptype"] is string loopName)
			t.loopType = (LoopType)Enum.Parse(typeof(LoopType), loopName, true);
		else if (a["looptype"] != null)
			t.loopType = (LoopType)Convert.ToInt32(a["looptype"]);
		t.repeatCount = (int)Number(a, "repeatcount", 0);
		t.local = a["islocal"] is bool isLocal && isLocal;
		t.tweenName = a["name"] as string;
		t.onComplete = a["oncomplete"] as string;
		t.onUpdate = a["onupdate"] as string;
		t.completeTarget = a["oncompletetarget"] as GameObject;
		t.completeParams = a["oncompleteparams"];
		tweens.RemoveAll(x => x == null);
		tweens.Add(t);
	}

	static bool Same(Hashtable x, Hashtable y)
	{
		if (x.Count != y.Count)
			return false;
		foreach (DictionaryEntry e in x)
			if (!y.ContainsKey(e.Key) || !Equals(e.Value, y[e.Key]))
				return false;
		return true;
	}

	static float Number(Hashtable a, string key, float fallback)
	{
		return a[key] != null ? Convert.ToSingle(a[key]) : fallback;
	}

	void Update()
	{
		if (args == null || stopped || paused)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		if (!isRunning) {
			isRunning = true;
			Begin();
		}
		float p = time > 0 ? Math.Min((elapsed - delay) / time, 1f) : 1f;
		bool back = loopType == LoopType.pingPong && legs % 2 == 1;
		Apply(back ? 1 - p : p);
		if (p < 1)
			return;
		legs++;
		// a run of pingPong goes there and back; repeatcount 0 with a loop never ends
		int runs = loopType == LoopType.none ? 1 : repeatCount * (loopType == LoopType.pingPong ? 2 : 1);
		if (runs > 0 && legs >= runs) {
			Kill();
			if (onComplete != null)
				(completeTarget ? completeTarget : gameObject).SendMessage(onComplete, completeParams);
			return;
		}
		elapsed -= time;
	}

	void Kill()
	{
		if (stopped)
			return;
		stopped = true;
		isRunning = false;
		tweens.Remove(this);
		Destroy(this);
	}

	// Takes the start values when the delay is over and works out the end values.
	void Begin()
	{
		Transform tr = transform;
		switch (method) {
			case "MoveTo":
				path = args["path"] as Vector3[];
				from = Floats(local ? tr.localPosition : tr.position);
				to = args["position"] is Vector3 position ? Floats(position) : from;
				break;
			case "RotateTo":
			case "RotateBy":
				from = Floats(local ? tr.localEulerAngles : tr.rotation.eulerAngles);
				to = new float[4];
				float[] r = Floats((Vector3)args[method == "RotateBy" ? "amount" : "rotation"]);
				for (int i = 0; i < 3; i++)
					to[i] = from[i] + (method == "RotateBy" ? r[i] * 360 : ShortestTurn(from[i], r[i]));
				break;
			case "ColorTo":
				// Only this object's own renderer is coloured; iTween's ColorTo also colours the
				// children unless includechildren is false.
				rend = GetComponent<Renderer>();
				Color c = rend ? rend.material.color : Color.white;
				from = new float[] { c.r, c.g, c.b, c.a };
				c = (Color)args["color"];
				to = new float[] { c.r, c.g, c.b, c.a };
				break;
			case "ValueTo":
				Vector2 a = (Vector2)args["from"], b = (Vector2)args["to"];
				from = new float[] { a.x, a.y, 0, 0 };
				to = new float[] { b.x, b.y, 0, 0 };
				break;
			case "ScaleBy":
				from = Floats(tr.localScale);
				// The scale factors come only from the x, y and z keys; an "amount" key, which
				// iTween's ScaleBy accepts, is ignored here.
				to = new float[] { from[0] * Number(args, "x", 1), from[1] * Number(args, "y", 1), from[2] * Number(args, "z", 1), 0 };
				break;
			case "PunchScale":
				from = Floats(tr.localScale);
				float[] amount = Floats((Vector3)args["amount"]);
				to = new float[] { from[0] + amount[0], from[1] + amount[1], from[2] + amount[2], 0 };
				break;
			default:
				from = Floats(tr.localScale);
				to = Floats((Vector3)args["scale"]);
				break;
		}
	}

	void Apply(float p)
	{
		// a punch swings around the start value three times, dying away to rest at the end
		float e = method == "PunchScale" ? MathF.Sin(p * 6 * MathF.PI) * (1 - p) : Ease(ease, p);
		float[] v = new float[4];
		for (int i = 0; i < 4; i++)
			v[i] = from[i] + (to[i] - from[i]) * e;
		Vector3 v3 = new Vector3(v[0], v[1], v[2]);
		Transform tr = transform;
		switch (method) {
			case "MoveTo":
				// iTween moves along a curve through the path points; this stub joins them with
				// straight lines.
				if (path != null && path.Length > 0)
					v3 = OnPath(e);
				if (local)
					tr.localPosition = v3;
				else
					tr.position = v3;
				break;
			case "RotateTo":
			case "RotateBy":
				if (local)
					tr.localEulerAngles = v3;
				else
					tr.rotation = Quaternion.Euler(v3);
				break;
			case "ColorTo":
				if (rend)
					rend.material.color = new Color(v[0], v[1], v[2], v[3]);
				break;
			case "ValueTo":
				if (onUpdate != null)
					gameObject.SendMessage(onUpdate, new Vector2(v[0], v[1]));
				break;
			default:
				tr.localScale = v3;
				break;
		}
	}

	// The point at fraction e of the path's length, going straight from point to point.
	Vector3 OnPath(float e)
	{
		float total = 0;
		for (int i = 1; i < path.Length; i++)
			total += Vector3.Distance(path[i - 1], path[i]);
		float d = e * total;
		for (int i = 1; i < path.Length; i++) {
			float length = Vector3.Distance(path[i - 1], path[i]);
			if (d <= length || i == path.Length - 1) {
				float f = length > 0 ? d / length : 1;
				Vector3 a = path[i - 1], b = path[i];
				return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
			}
			d -= length;
		}
		return path[0];
	}

	static float[] Floats(Vector3 v)
	{
		return new float[] { v.x, v.y, v.z, 0 };
	}

	static float ShortestTurn(float fromAngle, float toAngle)
	{
		float d = (toAngle - fromAngle) % 360;
		return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
	}

	// Families of three (in, out, in-out) in the enum's order; spring and punch run linear.
	static float Ease(EaseType type, float p)
	{
		int v = (int)type;
		if (v == (int)EaseType.linear || v == (int)EaseType.spring || v == (int)EaseType.punch)
			return p;
		int family = v < 21 ? v / 3 : 7 + (v - 23) / 3, kind = v < 21 ? v % 3 : (v - 23) % 3;
		if (kind == 0)
			return EaseIn(family, p);
		if (kind == 1)
			return 1 - EaseIn(family, 1 - p);
		return p < 0.5f ? EaseIn(family, 2 * p) / 2 : 1 - EaseIn(family, 2 - 2 * p) / 2;
	}

	static float EaseIn(int family, float p)
	{
		switch (family) {
			case 4: return 1 - MathF.Cos(p * MathF.PI / 2);
			case 5: return p <= 0 ? 0 : MathF.Pow(2, 10 * (p - 1));
			case 6: return 1 - MathF.Sqrt(Math.Max(0, 1 - p * p));
			case 7: return 1 - BounceOut(1 - p);
			case 8: return p * p * (2.70158f * p - 1.70158f);
			case 9: return p <= 0 || p >= 1 ? p : -MathF.Pow(2, 10 * (p - 1)) * MathF.Sin((p - 1.075f) * 2 * MathF.PI / 0.3f);
			default: return MathF.Pow(p, family + 2);
		}
	}

	static float BounceOut(float p)
	{
		if (p < 1 / 2.75f)
			return 7.5625f * p * p;
		if (p < 2 / 2.75f)
			return 7.5625f * (p -= 1.5f / 2.75f) * p + 0.75f;
		if (p < 2.5f / 2.75f)
			return 7.5625f * (p -= 2.25f / 2.75f) * p + 0.9375f;
		return 7.5625f * (p -= 2.625f / 2.75f) * p + 0.984375f;
	}
}
