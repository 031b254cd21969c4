/*
 * Runs eased animations as coroutines on the shared EngineBehaviour runner. Each Start method
 * turns its from/to values into a function of progress. Steps then calls that function once per
 * frame with the eased progress. At the end it applies the exact final value and calls ended.
 */
using System;
using System.Collections;
using UnityEngine;

// Eased values from one to another: progress goes 0→1 by step every frame (0.02 s)
public static class EvaluateAnimation
{
	public static void StartEasing(EaseType type, float from, float to, float step, AnimationDelegate update, AnimationEndedDelegate ended = null)
	{
		// The last update always sets exactly `to`, whatever the curve's final value.
		Run(type, step, k => update(from + (to - from) * k), () => update(to), ended);
	}

	public static void StartEasingRect(EaseType type, Rect from, Rect to, float step, Action<Rect> update, AnimationEndedDelegate ended = null)
	{
		Run(type, step, k => update(new Rect(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k,
			from.width + (to.width - from.width) * k, from.height + (to.height - from.height) * k)), () => update(to), ended);
	}

	public static void StartEasingVector3(EaseType type, Vector3 from, Vector3 to, float step, Vector3_LerpDelegate update, AnimationEndedDelegate ended = null)
	{
		Run(type, step, k => update(from + (to - from) * k), () => update(to), ended);
	}

	// the curve's value over progress 0→1
	public static void StartCoroutine(AnimationCurve curve, float step, AnimationDelegate update, AnimationEndedDelegate ended)
	{
		Run(EaseType.linear, step, t => update(curve.Evaluate(t)), () => update(curve.Evaluate(1f)), ended);
	}

	static void Run(EaseType type, float step, Action<float> update, Action last, AnimationEndedDelegate ended)
	{
		EngineBehaviour.Runner.StartCoroutine(Steps(type, step, update, last, ended));
	}

	// the first step at once, then one a frame; step 1 ends at once
	static IEnumerator Steps(EaseType type, float step, Action<float> update, Action last, AnimationEndedDelegate ended)
	{
		// step must be positive. A step of 0.05 gives 19 eased updates (0.05 to 0.95), one per
		// frame, before the final value. The first update runs immediately, before any yield.
		for (float t = step; t < 1f; t += step)
		{
			update(Ease(type, t));
			yield return null;
		}
		// The loop stops before progress reaches 1, so this puts the value exactly on its end.
		last();
		if (ended != null)
		{
			ended();
		}
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
		case EaseType.bounce:
			return Bounce(t);
		case EaseType.elastic:
			// The result overshoots 1 and swings around it before settling.
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * 2f * Mathf.PI / 3f) + 1f;
		case EaseType.easeInBack:
			// The value first dips below 0. At t = 0.5 it is 2.70158*0.125 - 1.70158*0.25 ≈
			// -0.088.
			return 2.70158f * t * t * t - 1.70158f * t * t;
		case EaseType.easeInOutQuad:
			return InOut(t, 2f);
		case EaseType.easeInOutQuart:
			return InOut(t, 4f);
		case EaseType.easeInOutQuint:
			return InOut(t, 5f);
		case EaseType.easeInOutSine:
			return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
		case EaseType.easeOutCubic:
			return 1f - Mathf.Pow(1f - t, 3f);
		case EaseType.easeOutExpo:
			return 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeOutQuint:
			return 1f - Mathf.Pow(1f - t, 5f);
		default:
			return t;
		}
	}

	// slow-fast-slow with the power p
	static float InOut(float t, float p)
	{
		// With p = 2: t = 0.25 gives 0.5²/2 = 0.125, and t = 0.75 gives 1 - 0.125 = 0.875.
		return t < 0.5f ? Mathf.Pow(2f * t, p) / 2f : 1f - Mathf.Pow(2f - 2f * t, p) / 2f;
	}

	// falls and bounces three times, each lower
	static float Bounce(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		// Each segment is a parabola that reaches 1 at its edges. At t = 1/2.75, 7.5625*t² = 1.
		if (t < 1f / d)
		{
			return n * t * t;
		}
		if (t < 2f / d)
		{
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if (t < 2.5f / d)
		{
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
