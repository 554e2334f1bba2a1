// Stands in for HOTween's TweenParms and SequenceParms: fluent settings read when a tween is made.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenParms
	{
		internal bool autoKill = true, paused;
		internal Holoville.HOTween.UpdateType updateType;
		internal int loops = 1;
		internal LoopType loopType;
		internal float delay;
		internal TweenDelegate.TweenCallback onComplete, onRewinded;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;
		internal GameObject keepEnabled;
	}
}

namespace Holoville.HOTween
{
	public class TweenParms : ABSTweenParms
	{
		internal struct PropSpec { public string name; public object value; public bool relative; }
		internal readonly List<PropSpec> props = new List<PropSpec>();
		internal EaseType ease = EaseType.EaseOutQuad;

		/// <summary>
		/// HOTween also accepts a plugin object here, but this stub passes whatever it is given to
		/// TweenPlugin as a plain end value.
		/// </summary>
		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative = false)
		{
			props.Add(new PropSpec { name = p_propName, value = p_endVal, relative = p_isRelative });
			return this;
		}
		public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
		public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
		public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
		public TweenParms AutoKill(bool p_active) { autoKill = p_active; return this; }
		public TweenParms Pause(bool p_pause) { paused = p_pause; return this; }
		public TweenParms UpdateType(UpdateType p_updateType) { updateType = p_updateType; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}
	}

	/// <summary>
	/// HOTween's SequenceParms also has Loops and OnComplete, which this stub lacks.
	/// </summary>
	public class SequenceParms : ABSTweenParms
	{
		public SequenceParms AutoKill(bool p_active) { autoKill = p_active; return this; }
		public SequenceParms UpdateType(UpdateType p_updateType) { updateType = p_updateType; return this; }
		public SequenceParms OnRewinded(TweenDelegate.TweenCallback p_function) { onRewinded = p_function; return this; }
		public SequenceParms KeepEnabled(GameObject p_gameObject) { keepEnabled = p_gameObject; return this; }
	}
}
