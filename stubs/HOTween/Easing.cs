// Stands in for HOTween's easing (Holoville.HOTween.Core.Easing): Penner's equations, Out and InOut made from In.
using System;

namespace Holoville.HOTween.Core.Easing
{
	public static class EaseCurves
	{
		const float BackOvershoot = 1.70158f, ElasticPeriod = 0.3f;

		public static float Evaluate(EaseType ease, float t)
		{
			if (ease == EaseType.Linear) return t;
			int family = ((int)ease - 1) / 3, kind = ((int)ease - 1) % 3;
			if (kind == 0) return In(family, t);
			if (kind == 1) return 1f - In(family, 1f - t);
			// InOut mirrors the In curve, so InOutBack keeps overshoot 1.70158 and InOutElastic
			// keeps period 0.3, where HOTween scales them by 1.525 and 1.5.
			return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
		}

		// Families in EaseType order: Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce.
		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1f - MathF.Cos(t * MathF.PI / 2f);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
				case 6: return 1f - MathF.Sqrt(MathF.Max(0f, 1f - t * t));
				case 7:
					if (t <= 0f || t >= 1f) return t;
					t -= 1f;
					return -MathF.Pow(2f, 10f * t) * MathF.Sin((t - ElasticPeriod / 4f) * 2f * MathF.PI / ElasticPeriod);
				case 8: return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
				default: return 1f - OutBounce(1f - t);
			}
		}

		static float OutBounce(float t)
		{
			const float k = 7.5625f, d = 2.75f;
			if (t < 1f / d) return k * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
			t -= 2.625f / d;
			return k * t * t + 0.984375f;
		}
	}
}
