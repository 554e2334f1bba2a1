using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Static forms of BaseController's slide and fade tweens, with a callback instead of
/// TweenDidFinish, for objects that are not menu screens.
/// </summary>
public static class HotweenHelper
{
	private static Dictionary<tk2dBaseSprite, Tweener> sGlowTweeners = new Dictionary<tk2dBaseSprite, Tweener>();

	private static Tweener Slide(Transform item, Vector3 toPos, float duration, float delay, EaseType easeType, TweenDelegate.TweenCallback callback, UpdateType updateType, bool from)
	{
		TweenParms parms = new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.UpdateType(updateType);
		parms.Prop("localPosition", toPos);
		if(callback != null)
		{
			parms.OnComplete(callback);
		}
		return from ? HOTween.From(item, duration, parms) : HOTween.To(item, duration, parms);
	}

	private static Tweener Fade(tk2dBaseSprite sprite, float alpha, float duration, float delay, EaseType easeType, TweenDelegate.TweenCallback callback)
	{
		Color toColor = sprite.color;
		toColor.a = alpha;

		TweenParms parms = new TweenParms();
		parms.Delay(delay);
		parms.Ease(easeType);
		parms.Prop("color", toColor);
		if(callback != null)
		{
			parms.OnComplete(callback);
		}
		return HOTween.To(sprite, duration, parms);
	}

	/// <summary>
	/// Absolute target: the position becomes the item's final localPosition.
	/// </summary>
	public static Tweener SlideTo(Transform item, Vector2 position, float duration, float delay = 0.0f, EaseType EaseType = EaseType.Linear,
		TweenDelegate.TweenCallback EndTweenCallback = null, UpdateType updateType = UpdateType.Update)
	{
		return Slide(item, (Vector3)position, duration, delay, EaseType, EndTweenCallback, updateType, false);
	}

	public static Tweener SlideRelativeTo(Transform item, Vector2 toOffset, float duration, float delay = 0.0f, EaseType EaseType = EaseType.Linear,
		TweenDelegate.TweenCallback endTweenCallback = null, UpdateType updateType = UpdateType.Update)
	{
		return Slide(item, item.localPosition + (Vector3)toOffset, duration, delay, EaseType, endTweenCallback, updateType, false);
	}

	/// <summary>
	/// The item jumps to its position plus the offset and slides back to where it was.
	/// </summary>
	public static Tweener SlideRelativeFrom(Transform item, Vector2 fromOffset, float duration, float delay = 0.0f, EaseType EaseType = EaseType.Linear,
		TweenDelegate.TweenCallback endTweenCallback = null, UpdateType updateType = UpdateType.Update)
	{
		return Slide(item, item.localPosition + (Vector3)fromOffset, duration, delay, EaseType, endTweenCallback, updateType, true);
	}

	/// <summary>
	/// Alpha is set to 0 at once and tweened to 1, keeping the sprite's RGB.
	/// </summary>
	public static Tweener FadeIn(tk2dBaseSprite sprite, float duration, float delay, EaseType easeType, TweenDelegate.TweenCallback endTweenCallback)
	{
		return FadeIn(sprite, 1.0f, duration, delay, easeType, endTweenCallback);
	}

	/// <summary>
	/// Alpha is set to 0 at once and tweened to the given alpha, e.g. 0.75 for a see-through overlay.
	/// </summary>
	public static Tweener FadeIn(tk2dBaseSprite sprite, float alpha, float Duration)
	{
		return FadeIn(sprite, alpha, Duration, 0.0f, EaseType.Linear, null);
	}

	private static Tweener FadeIn(tk2dBaseSprite sprite, float alpha, float duration, float delay, EaseType easeType, TweenDelegate.TweenCallback callback)
	{
		Color fromColor = sprite.color;
		fromColor.a = 0.0f;
		sprite.color = fromColor;
		return Fade(sprite, alpha, duration, delay, easeType, callback);
	}

	public static Tweener FadeOut(tk2dBaseSprite sprite, float Duration, float Delay = 0.0f, EaseType EaseType = EaseType.Linear,
		TweenDelegate.TweenCallback endTweenCallback = null)
	{
		return Fade(sprite, 0.0f, Duration, Delay, EaseType, endTweenCallback);
	}

	/// <summary>
	/// Pulses the sprite's alpha between 0 and 1, each way taking the duration, until the sprite
	/// glows again (the earlier pulse is killed) or the tween is killed.
	/// </summary>
	public static Tweener Glow(tk2dBaseSprite sprite, float duration, TweenDelegate.TweenCallback endTweenCallback = null)
	{
		Tweener old;
		if(sGlowTweeners.TryGetValue(sprite, out old))
		{
			old.Kill();
		}

		Color fromColor = sprite.color;
		fromColor.a = 0.0f;
		sprite.color = fromColor;
		fromColor.a = 1.0f;

		TweenParms parms = new TweenParms().Ease(EaseType.EaseInOutQuad).Loops(-1, LoopType.Yoyo).Prop("color", fromColor);
		if(endTweenCallback != null)
		{
			parms.OnComplete(endTweenCallback);
		}
		Tweener tweener = HOTween.To(sprite, duration, parms);
		sGlowTweeners[sprite] = tweener;
		return tweener;
	}

	/// <summary>
	/// Flashes the sprite out and in every interval until the returned tweener is killed.
	/// </summary>
	public static Tweener Blink(tk2dBaseSprite sprite, float interval, TweenDelegate.TweenCallback endTweenCallback)
	{
		Color toColor = sprite.color;
		toColor.a = 0.0f;

		TweenParms parms = new TweenParms().Ease(EaseType.Linear).Loops(-1, LoopType.Yoyo).Prop("color", toColor);
		if(endTweenCallback != null)
		{
			parms.OnComplete(endTweenCallback);
		}
		return HOTween.To(sprite, interval, parms);
	}
}
