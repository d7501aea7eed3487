// Stand-in for EZ GUI's animations: each reaches its end value once its delay and duration have passed in the player loop, then calls its end delegate.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	public enum ANIM_MODE { To, From, FromTo, By }

	public delegate void CompletionDelegate(EZAnimation anim);
	public delegate float Interpolator(float time, float start, float delta, float duration);

	/// A negative duration runs for ever (back and forth with pingPong).
	public bool pingPong;
	public bool repeatDelay = true;
	public bool UpdateWhenPaused = true;

	private Interpolator interpolator;
	private float duration;
	private float delay;
	private float elapsed;
	private bool forward = true;
	private CompletionDelegate startDelegate;
	private CompletionDelegate endDelegate;
	private bool started;
	internal bool running;

	protected void Begin(Interpolator interp, float dur, float del, CompletionDelegate start, CompletionDelegate end)
	{
		interpolator = interp ?? linear;
		duration = dur;
		delay = del;
		startDelegate = start;
		endDelegate = end;
		running = true;
		EZAnimator.Add(this);
		if (delay <= 0 && duration == 0) Step(0f);
	}

	protected abstract bool TargetGone { get; }

	/// Puts the target at the fraction t of the way from start to end (t may overshoot for springy curves).
	protected abstract void Apply(float t);

	internal void Step(float dt)
	{
		if (!running) return;
		if (TargetGone) { running = false; return; }
		if (delay > 0)
		{
			delay -= dt;
			if (delay > 0) return;
			dt = -delay;
		}
		if (!started)
		{
			started = true;
			startDelegate?.Invoke(this);
		}
		elapsed += dt;
		float length = Math.Abs(duration);
		if (duration < 0)
		{
			while (elapsed >= length && length > 0)
			{
				elapsed -= length;
				if (pingPong) forward = !forward;
			}
			float f = length > 0 ? interpolator(elapsed, 0f, 1f, length) : 1f;
			Apply(forward ? f : 1f - f);
			return;
		}
		if (elapsed >= length)
		{
			End();
			return;
		}
		Apply(interpolator(elapsed, 0f, 1f, length));
	}

	/// Jumps to the end value and calls the end delegate.
	public void End()
	{
		if (!running) return;
		running = false;
		if (!TargetGone) Apply(1f);
		endDelegate?.Invoke(this);
	}

	/// Stops where it is, without the end delegate.
	public void Stop() { running = false; }

	#region Easing curves (time, start, change, duration)

	public static float linear(float t, float b, float c, float d) { return c * t / d + b; }
	public static float quadraticIn(float t, float b, float c, float d) { t /= d; return c * t * t + b; }
	public static float quadraticOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2) + b; }
	public static float cubicIn(float t, float b, float c, float d) { t /= d; return c * t * t * t + b; }
	public static float quarticIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t + b; }
	public static float quarticOut(float t, float b, float c, float d) { t = t / d - 1; return -c * (t * t * t * t - 1) + b; }
	public static float quinticIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t * t + b; }
	public static float sinusIn(float t, float b, float c, float d) { return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b; }
	public static float sinusInOut(float t, float b, float c, float d) { return -c / 2 * (Mathf.Cos(Mathf.PI * t / d) - 1) + b; }
	public static float expIn(float t, float b, float c, float d) { return t == 0 ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b; }
	public static float expOut(float t, float b, float c, float d) { return t == d ? b + c : c * (-Mathf.Pow(2, -10 * t / d) + 1) + b; }
	public static float circIn(float t, float b, float c, float d) { t /= d; return -c * (Mathf.Sqrt(1 - t * t) - 1) + b; }
	public static float circOut(float t, float b, float c, float d) { t = t / d - 1; return c * Mathf.Sqrt(1 - t * t) + b; }

	public static float circInOut(float t, float b, float c, float d)
	{
		t /= d / 2;
		if (t < 1) return -c / 2 * (Mathf.Sqrt(1 - t * t) - 1) + b;
		t -= 2;
		return c / 2 * (Mathf.Sqrt(1 - t * t) + 1) + b;
	}

	public static float backIn(float t, float b, float c, float d) { const float s = 1.70158f; t /= d; return c * t * t * ((s + 1) * t - s) + b; }
	public static float backOut(float t, float b, float c, float d) { const float s = 1.70158f; t = t / d - 1; return c * (t * t * ((s + 1) * t + s) + 1) + b; }

	public static float bounceOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1 / 2.75f) return c * (7.5625f * t * t) + b;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + .75f) + b; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + .9375f) + b; }
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + .984375f) + b;
	}

	public static float bounceIn(float t, float b, float c, float d) { return c - bounceOut(d - t, 0, c, d) + b; }

	/// An overshooting settle: past the end value, then back to it.
	public static float spring(float t, float b, float c, float d)
	{
		float p = Mathf.Clamp01(t / d);
		float v = (Mathf.Sin(p * Mathf.PI * (0.2f + 2.5f * p * p * p)) * Mathf.Pow(1f - p, 2.2f) + p) * (1f + 1.2f * (1f - p));
		return b + c * v;
	}

	#endregion

	internal static Vector3 From(ANIM_MODE mode, Vector3 current, Vector3? begin, Vector3 dest, out Vector3 end)
	{
		switch (mode)
		{
			case ANIM_MODE.From: end = current; return dest;
			case ANIM_MODE.By:
				// From where it is now: by dest, or by dest - begin where a begin is given.
				end = current + (begin.HasValue ? dest - begin.Value : dest);
				return current;
			default:
				end = dest;
				return begin ?? current;
		}
	}

	internal static Color From(ANIM_MODE mode, Color current, Color? begin, Color dest, out Color end)
	{
		switch (mode)
		{
			case ANIM_MODE.From: end = current; return dest;
			case ANIM_MODE.By:
				// From where it is now: by dest, or by dest - begin where a begin is given.
				end = current + (begin.HasValue ? dest - begin.Value : dest);
				return current;
			default:
				end = dest;
				return begin ?? current;
		}
	}

	internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
	internal static Color Lerp(Color a, Color b, float t) { return a + (b - a) * t; }
}

/// Runs the animations and panel transitions each frame.
internal class EZAnimator : MonoBehaviour
{
	private static EZAnimator instance;
	private static readonly List<EZAnimation> animations = new List<EZAnimation>();
	internal static readonly List<EZTransition> transitions = new List<EZTransition>();

	internal static void Add(EZAnimation a)
	{
		Ensure();
		animations.Add(a);
	}

	internal static void Ensure()
	{
		if (instance != null) return;
		animations.Clear();
		transitions.Clear();
		GameObject go = new GameObject("EZAnimator");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<EZAnimator>();
	}

	void Update()
	{
		foreach (EZAnimation a in animations.ToArray())
		{
			a.Step(a.UpdateWhenPaused ? Time.unscaledDeltaTime : Time.deltaTime);
		}
		animations.RemoveAll(a => !a.running);
		foreach (EZTransition t in transitions.ToArray())
		{
			if (t.Step()) transitions.Remove(t);
		}
	}
}

public abstract class EZTransformAnimation : EZAnimation
{
	protected GameObject target;
	protected Vector3 start;
	protected Vector3 end;

	protected override bool TargetGone { get { return target == null; } }

	protected T Setup<T>(GameObject go, ANIM_MODE mode, Vector3 current, Vector3? begin, Vector3 dest, Interpolator interp, float dur, float delay,
		CompletionDelegate startDel, CompletionDelegate endDel) where T : EZTransformAnimation
	{
		target = go;
		start = From(mode, current, begin, dest, out end);
		Begin(interp, dur, delay, startDel, endDel);
		return (T)this;
	}
}

public class AnimatePosition : EZTransformAnimation
{
	protected override void Apply(float t) { target.transform.localPosition = Lerp(start, end, t); }

	public static AnimatePosition Do(GameObject go, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new AnimatePosition().Setup<AnimatePosition>(go, mode, go.transform.localPosition, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static AnimatePosition Do(GameObject go, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new AnimatePosition().Setup<AnimatePosition>(go, mode, go.transform.localPosition, null, dest, interp, dur, delay, startDel, endDel);
	}
}

public class AnimateScale : EZTransformAnimation
{
	protected override void Apply(float t) { target.transform.localScale = Lerp(start, end, t); }

	public static AnimateScale Do(GameObject go, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new AnimateScale().Setup<AnimateScale>(go, mode, go.transform.localScale, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static AnimateScale Do(GameObject go, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new AnimateScale().Setup<AnimateScale>(go, mode, go.transform.localScale, null, dest, interp, dur, delay, startDel, endDel);
	}
}

public class AnimateRotation : EZTransformAnimation
{
	protected override void Apply(float t) { target.transform.localEulerAngles = Lerp(start, end, t); }

	public static AnimateRotation Do(GameObject go, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new AnimateRotation().Setup<AnimateRotation>(go, mode, go.transform.localEulerAngles, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static AnimateRotation Do(GameObject go, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new AnimateRotation().Setup<AnimateRotation>(go, mode, go.transform.localEulerAngles, null, dest, interp, dur, delay, startDel, endDel);
	}
}

/// Punch, shake and crash animations wobble their target and settle back where it was.
public class PunchScale : EZTransformAnimation
{
	protected override void Apply(float t) { target.transform.localScale = start + end * Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI); }

	public static PunchScale Do(GameObject go, Vector3 magnitude, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		PunchScale a = new PunchScale { target = go, start = go.transform.localScale, end = magnitude };
		a.Begin(linear, dur, delay, startDel, endDel);
		return a;
	}
}

public class ShakeRotation : EZTransformAnimation
{
	private float oscillations;

	protected override void Apply(float t)
	{
		target.transform.localEulerAngles = start + end * (Mathf.Sin(Mathf.Clamp01(t) * oscillations * 2f * Mathf.PI) * (1f - Mathf.Clamp01(t)));
	}

	public static ShakeRotation Do(GameObject go, Vector3 magnitude, float oscillations, float dur = 1f, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		ShakeRotation a = new ShakeRotation { target = go, start = go.transform.localEulerAngles, end = magnitude, oscillations = oscillations };
		a.Begin(linear, dur, delay, startDel, endDel);
		return a;
	}
}

public class Crash : EZTransformAnimation
{
	protected override void Apply(float t) { target.transform.localPosition = start + end * (Mathf.Sin(Mathf.Clamp01(t) * 6f * Mathf.PI) * (1f - Mathf.Clamp01(t))); }

	public static Crash Do(GameObject go, Vector3 magnitude, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		Crash a = new Crash { target = go, start = go.transform.localPosition, end = magnitude };
		a.Begin(linear, dur, delay, startDel, endDel);
		return a;
	}
}

public class SmoothCrash : Crash
{
	/// <summary>
	/// The oscillations argument is ignored in this stub, and the motion is Crash's fixed wobble;
	/// in EZ GUI, the argument shapes the shake.
	/// </summary>
	public static SmoothCrash Do(GameObject go, Vector3 magnitude, Vector3 oscillations, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		SmoothCrash a = new SmoothCrash { target = go, start = go.transform.localPosition, end = magnitude };
		a.Begin(linear, dur, delay, startDel, endDel);
		return a;
	}
}

public class CrashRotation : EZTransformAnimation
{
	protected override void Apply(float t) { target.transform.localEulerAngles = start + end * (Mathf.Sin(Mathf.Clamp01(t) * 6f * Mathf.PI) * (1f - Mathf.Clamp01(t))); }

	/// <summary>
	/// The oscillations argument is ignored here too, and the rotation always wobbles three times
	/// over the duration; in EZ GUI, the argument sets the shake.
	/// </summary>
	public static CrashRotation Do(GameObject go, Vector3 magnitude, Vector3 oscillations, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		CrashRotation a = new CrashRotation { target = go, start = go.transform.localEulerAngles, end = magnitude };
		a.Begin(linear, dur, delay, startDel, endDel);
		return a;
	}
}

/// Colour fades of sprites, text and materials.
public abstract class EZColorAnimation : EZAnimation
{
	protected Color start;
	protected Color end;

	protected T Setup<T>(ANIM_MODE mode, Color current, Color? begin, Color dest, Interpolator interp, float dur, float delay,
		CompletionDelegate startDel, CompletionDelegate endDel) where T : EZColorAnimation
	{
		start = From(mode, current, begin, dest, out end);
		Begin(interp, dur, delay, startDel, endDel);
		return (T)this;
	}
}

public class FadeSprite : EZColorAnimation
{
	protected SpriteRoot sprite;

	protected override bool TargetGone { get { return sprite == null; } }

	protected override void Apply(float t) { sprite.SetColor(Lerp(start, end, t)); }

	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeSprite { sprite = sprite }.Setup<FadeSprite>(mode, sprite.Color, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeSprite { sprite = sprite }.Setup<FadeSprite>(mode, sprite.Color, null, dest, interp, dur, delay, startDel, endDel);
	}
}

/// Fades only the alpha of a sprite, keeping its colour.
public class FadeSpriteAlpha : FadeSprite
{
	protected override void Apply(float t)
	{
		Color c = sprite.Color;
		c.a = start.a + (end.a - start.a) * t;
		sprite.SetColor(c);
	}

	public static new FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeSpriteAlpha { sprite = sprite }.Setup<FadeSpriteAlpha>(mode, sprite.Color, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static new FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeSpriteAlpha { sprite = sprite }.Setup<FadeSpriteAlpha>(mode, sprite.Color, null, dest, interp, dur, delay, startDel, endDel);
	}
}

public class FadeText : EZColorAnimation
{
	private SpriteText text;

	protected override bool TargetGone { get { return text == null; } }

	protected override void Apply(float t) { text.SetColor(Lerp(start, end, t)); }

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeText { text = text }.Setup<FadeText>(mode, text.Color, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeText { text = text }.Setup<FadeText>(mode, text.Color, null, dest, interp, dur, delay, startDel, endDel);
	}
}

public class FadeMaterial : EZColorAnimation
{
	private Material material;

	protected override bool TargetGone { get { return material == null; } }

	protected override void Apply(float t) { material.color = Lerp(start, end, t); }

	public static FadeMaterial Do(Material material, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeMaterial { material = material }.Setup<FadeMaterial>(mode, material.color, begin, dest, interp, dur, delay, startDel, endDel);
	}

	public static FadeMaterial Do(Material material, ANIM_MODE mode, Color dest, Interpolator interp, float dur = 1f, float delay = 0f,
		CompletionDelegate startDel = null, CompletionDelegate endDel = null)
	{
		return new FadeMaterial { material = material }.Setup<FadeMaterial>(mode, material.color, null, dest, interp, dur, delay, startDel, endDel);
	}
}
