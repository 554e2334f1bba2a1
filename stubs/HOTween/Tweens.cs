// Stands in for HOTween's tweens: ABSTweenComponent (time, loops, play state), Tweener and Sequence.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent
	{
		public float timeScale = 1f;
		public bool isComplete { get { return complete; } }

		internal float duration;
		internal readonly Holoville.HOTween.UpdateType updateType;
		internal bool killed;
		readonly int loops;
		readonly LoopType loopType;
		readonly bool autoKill;
		readonly float delay;
		readonly ABSTweenParms parms;
		float delayLeft, elapsed;
		bool paused, reversed, complete;

		internal ABSTweenComponent(ABSTweenParms p, float duration)
		{
			parms = p;
			this.duration = duration;
			updateType = p.updateType;
			loops = p.loops == 0 ? 1 : p.loops;
			loopType = p.loopType;
			autoKill = p.autoKill;
			paused = p.paused;
			delay = delayLeft = p.delay;
		}

		internal float Total { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
		internal abstract bool TargetGone { get; }
		internal virtual void Startup() { }
		internal abstract void ApplyLocal(float local);

		void Apply()
		{
			if (duration <= 0f) { ApplyLocal(0f); return; }
			int loop = (int)(elapsed / duration);
			float local = elapsed - loop * duration;
			if (elapsed >= Total) { loop = loops - 1; local = duration; }
			ApplyLocal(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local);
		}

		/// <summary>
		/// GoTo is internal here, while HOTween makes GoTo public and also has Rewind, Complete and
		/// Reverse, which this stub lacks.
		/// </summary>
		internal void GoTo(float position)
		{
			Startup();
			elapsed = position;
			Apply();
		}

		internal void Update(float dt)
		{
			if (paused || killed || complete) return;
			dt *= timeScale;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f) return;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			Startup();
			if (reversed)
			{
				elapsed -= dt;
				if (elapsed <= 0f)
				{
					GoTo(0f);
					paused = true;
					Manage(false);
					// With no Rewind method in this stub, OnRewinded fires only when backward play
					// reaches zero.
					if (parms.onRewinded != null) parms.onRewinded();
					return;
				}
			}
			else
			{
				elapsed += dt;
				if (loops < 0 && duration > 0f) elapsed %= 2f * duration;
				if (elapsed >= Total)
				{
					GoTo(Total);
					complete = true;
					Manage(false);
					if (autoKill) Kill();
					if (parms.onComplete != null) parms.onComplete();
					if (parms.onCompleteWParms != null) parms.onCompleteWParms(new TweenEvent(parms.onCompleteParms));
					return;
				}
			}
			Apply();
		}

		void Manage(bool playing)
		{
			if (parms.keepEnabled != null) parms.keepEnabled.SetActive(playing);
		}

		public void Play()
		{
			if (killed) return;
			paused = false;
			Manage(true);
		}

		public void Pause()
		{
			paused = true;
			Manage(false);
		}

		public void PlayForward()
		{
			reversed = false;
			Play();
		}

		public void PlayBackwards()
		{
			reversed = true;
			complete = false;
			Play();
		}

		public void Restart()
		{
			if (killed) return;
			complete = reversed = false;
			delayLeft = delay;
			GoTo(0f);
			Play();
		}

		public void Kill()
		{
			killed = true;
			HOTween.Remove(this);
		}
	}
}

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly bool isFrom;
		readonly EaseType ease;
		readonly List<TweenPlugin> plugins = new List<TweenPlugin>();
		bool started;

		internal Tweener(object target, float duration, TweenParms p, bool isFrom) : base(p, duration)
		{
			this.target = target;
			this.isFrom = isFrom;
			ease = p.ease;
			foreach (TweenParms.PropSpec s in p.props) plugins.Add(new TweenPlugin(target, s.name, s.value, s.relative));
			if (isFrom) Startup();
		}

		internal override bool TargetGone { get { return target is Object o && o == null; } }

		internal override void Startup()
		{
			if (started) return;
			started = true;
			foreach (TweenPlugin p in plugins) p.Startup(isFrom);
		}

		internal override void ApplyLocal(float local)
		{
			float t = duration > 0f ? EaseCurves.Evaluate(ease, local / duration) : 1f;
			foreach (TweenPlugin p in plugins) p.Apply(t);
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();
		float lastPosition;

		public Sequence(SequenceParms p_parms) : base(p_parms, 0f)
		{
			HOTween.Add(this).Pause();
		}

		public void Append(ABSTweenComponent p_twMember) { Insert(duration, p_twMember); }

		public void AppendInterval(float p_duration) { duration += p_duration; }

		public void Insert(float p_time, ABSTweenComponent p_twMember)
		{
			HOTween.Remove(p_twMember);
			items.Add(new KeyValuePair<float, ABSTweenComponent>(p_time, p_twMember));
			duration = System.Math.Max(duration, p_time + p_twMember.Total);
		}

		internal override bool TargetGone { get { return items.Exists(i => i.Value.TargetGone); } }

		// Members touched by the move from the last position are set in play order, or in reverse when going back,
		// so the one nearest the new position has the last word on a shared property.
		internal override void ApplyLocal(float position)
		{
			bool forward = position >= lastPosition;
			float lo = System.Math.Min(position, lastPosition), hi = System.Math.Max(position, lastPosition);
			for (int k = 0; k < items.Count; k++)
			{
				KeyValuePair<float, ABSTweenComponent> it = items[forward ? k : items.Count - 1 - k];
				float total = it.Value.Total;
				if (it.Key <= hi && it.Key + total >= lo)
					it.Value.GoTo(System.Math.Clamp(position - it.Key, 0f, total));
			}
			lastPosition = position;
		}
	}
}
