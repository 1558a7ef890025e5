// Stand-in for the DOTween tweening library: the ease types the game uses and their curves.
using System;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		OutQuad,
		InOutQuad,
		InExpo,
		OutExpo,
		OutElastic
	}

	internal static class EaseManager
	{
		const float TwoPi = (float)(Math.PI * 2);
		// DOTween's defaults for elastic eases: amplitude 1.70158, period 0.3 of the duration.
		const float ElasticAmplitude = 1.70158f;
		const float ElasticPeriod = 0.3f;

		/// <summary>The eased progress for a linear progress t in [0,1] (0 at the start, 1 at the end).</summary>
		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					t *= 2f;
					if (t < 1f) return 0.5f * t * t;
					t -= 1f;
					return -0.5f * (t * (t - 2f) - 1f);
				case Ease.InExpo:
					return (float)Math.Pow(2, 10 * (t - 1f));
				case Ease.OutExpo:
					return 1f - (float)Math.Pow(2, -10 * t);
				case Ease.OutElastic:
				{
					float s = ElasticPeriod / TwoPi * (float)Math.Asin(1f / ElasticAmplitude);
					return ElasticAmplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / ElasticPeriod) + 1f;
				}
				default:
					return t;
			}
		}
	}
}
