// Stand-in for LeanTween (global namespace), headless: a tween runner advanced once per frame by the engine's plug-in step,
// with scaled time (or unscaled with setUseEstimatedTime); tweens stop when their GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only these five easing types exist here; LeanTween's own enum has many more.
/// </summary>
public enum LeanTweenType { linear, easeOutQuint, easeInOutCirc, easeOutElastic, punch }

public class LTDescr
{
	internal enum Kind { Value, Scale, MoveLocalY, Call }
	internal Kind kind;
	internal GameObject trans;
	internal bool hasTrans, started, done, estimated;
	internal float from, to, time, delay, passed;
	internal Vector3 fromV, toV;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal int legs = 1; // ping-pong: each leg is one way; <= 0 means forever
	internal bool pingPong, backwards;
	internal Action<float> onValue;
	internal Action onComplete;
	public int uniqueId { get; internal set; }

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setEasePunch() { ease = LeanTweenType.punch; return this; }
	public LTDescr setLoopPingPong(int loops) { pingPong = true; legs = loops <= 0 ? 0 : loops * 2; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { estimated = useEstimatedTime; return this; }

	internal void Start()
	{
		started = true;
		if (kind == Kind.Scale) fromV = trans.transform.localScale;
		else if (kind == Kind.MoveLocalY) from = trans.transform.localPosition.y;
	}

	internal void Apply(float t)
	{
		float e = LeanTween.Ease(ease, t);
		switch (kind)
		{
			case Kind.Value: onValue?.Invoke(from + (to - from) * e); break;
			case Kind.Scale: trans.transform.localScale = fromV + (toV - fromV) * e; break;
			case Kind.MoveLocalY: var p = trans.transform.localPosition; p.y = from + (to - from) * e; trans.transform.localPosition = p; break;
		}
	}
}

public class LeanTween
{
	/// <summary>
	/// Grows without limit here, unlike LeanTween, which keeps a fixed pool of simultaneous tweens
	/// sized by LeanTween.init.
	/// </summary>
	static List<LTDescr> tweens = new List<LTDescr>();
	static int lastId;

	public static LTDescr delayedCall(float delayTime, Action callback) { return Add(new LTDescr { kind = LTDescr.Kind.Call, time = delayTime, onComplete = callback }); }
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) { return Add(new LTDescr { kind = LTDescr.Kind.Call, trans = gameObject, hasTrans = true, time = delayTime, onComplete = callback }); }
	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) { return Add(new LTDescr { kind = LTDescr.Kind.Value, trans = gameObject, hasTrans = true, onValue = callOnUpdate, from = from, to = to, time = time }); }
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(new LTDescr { kind = LTDescr.Kind.Scale, trans = gameObject, hasTrans = true, toV = to, time = time }); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Add(new LTDescr { kind = LTDescr.Kind.MoveLocalY, trans = gameObject, hasTrans = true, to = to, time = time }); }

	public static void cancel(GameObject gameObject) { foreach (var d in tweens) if (d.hasTrans && ReferenceEquals(d.trans, gameObject)) d.done = true; tweens.RemoveAll(d => d.done); }
	public static void cancel(int uniqueId) { foreach (var d in tweens) if (d.uniqueId == uniqueId) d.done = true; tweens.RemoveAll(d => d.done); }

	static LTDescr Add(LTDescr d)
	{
		if (d.hasTrans && d.trans == null) { Debug.LogError("LeanTween: the GameObject to tween is null"); d.done = true; return d; }
		// Ids here are a running count from 1, one per added tween; LeanTween's uniqueId instead
		// packs a slot index with a reuse counter.
		d.uniqueId = ++lastId;
		tweens.Add(d);
		return d;
	}

	internal static void ResetAll() { tweens.Clear(); lastId = 0; }

	internal static void Frame()
	{
		foreach (var d in tweens.ToArray())
		{
			if (d.done) continue;
			if (d.hasTrans && d.trans == null) { d.done = true; continue; }
			float dt = d.estimated ? Time.unscaledDeltaTime : Time.deltaTime;
			if (d.delay > 0f) { d.delay -= dt; if (d.delay > 0f) continue; dt = -d.delay; d.delay = 0f; }
			if (!d.started) d.Start();
			d.passed += dt;
			bool legEnd = d.passed >= d.time;
			float t = d.time <= 0f ? 1f : Mathf.Clamp01(d.passed / d.time);
			UnityEngine.PluginQueue.Guard(() => d.Apply(d.backwards ? 1f - t : t));
			if (!legEnd) continue;
			if (d.pingPong && (d.legs <= 0 || --d.legs > 0)) { d.backwards = !d.backwards; d.passed -= d.time; continue; }
			d.done = true;
			if (d.onComplete != null) UnityEngine.PluginQueue.Guard(d.onComplete);
		}
		tweens.RemoveAll(d => d.done);
	}

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
			case LeanTweenType.easeInOutCirc:
				return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
			case LeanTweenType.easeOutElastic:
				return t <= 0f ? 0f : t >= 1f ? 1f : 1f + Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f));
			case LeanTweenType.punch: return t >= 1f ? 0f : Mathf.Sin(4.5f * Mathf.PI * t) * (1f - t) * (1f - t) * 1.27f;
			default: return t;
		}
	}
}
