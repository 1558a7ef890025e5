// Stand-in for the Unity engine: UnityEngine.Random, a seedable generator with Unity's range rules.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random generator = new System.Random();
		private static int currentSeed;

		// Seeds the generator; the same seed gives the same sequence.
		public static void InitState(int seed)
		{
			currentSeed = seed;
			generator = new System.Random(seed);
		}

		public static int seed
		{
			get { return currentSeed; }
			set { InitState(value); }
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (float)(generator.Next(0, 0x1000001) / (double)0x1000000); }
		}

		// A float in [minInclusive, maxInclusive]; the bounds may come in either order.
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// An int in [minInclusive, maxExclusive). Equal bounds give min; when min > max the result is in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				return (int)(minInclusive + (long)(generator.NextDouble() * ((long)maxExclusive - minInclusive)));
			}
			if (minInclusive > maxExclusive)
			{
				return (int)(minInclusive - (long)(generator.NextDouble() * ((long)minInclusive - maxExclusive)));
			}
			return minInclusive;
		}
	}
}
