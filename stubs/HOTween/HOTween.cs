// Stands in for HOTween (Holoville.HOTween): the static entry points, the loop driver, enums and callbacks.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad,
		EaseInCubic, EaseOutCubic, EaseInOutCubic, EaseInQuart, EaseOutQuart, EaseInOutQuart,
		EaseInQuint, EaseOutQuint, EaseInOutQuint, EaseInExpo, EaseOutExpo, EaseInOutExpo,
		EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseInElastic, EaseOutElastic, EaseInOutElastic,
		EaseInBack, EaseOutBack, EaseInOutBack, EaseInBounce, EaseOutBounce, EaseInOutBounce
	}

	/// <summary>
	/// Only Restart and Yoyo exist here, while HOTween's LoopType also has Incremental.
	/// </summary>
	public enum LoopType { Restart, Yoyo }

	/// <summary>
	/// HOTween's UpdateType also has LateUpdate and FixedUpdate, and this stub offers only these
	/// two.
	/// </summary>
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}

	public class TweenEvent
	{
		public readonly object[] parms;
		internal TweenEvent(object[] parms) { this.parms = parms; }
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static HOTweenRunner runner;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return Add(new Tweener(p_target, p_duration, p_parms, false));
		}

		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			return Add(new Tweener(p_target, p_duration, p_parms, true));
		}

		internal static T Add<T>(T tween) where T : ABSTweenComponent
		{
			if (runner == null)
			{
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<HOTweenRunner>();
			}
			tweens.Add(tween);
			return tween;
		}

		internal static void Remove(ABSTweenComponent tween) { tweens.Remove(tween); }

		internal static void DoUpdate()
		{
			foreach (ABSTweenComponent t in tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.TargetGone) { t.Kill(); continue; }
				t.Update(t.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}
	}

	internal sealed class HOTweenRunner : MonoBehaviour
	{
		void Update() { HOTween.DoUpdate(); }
	}
}
