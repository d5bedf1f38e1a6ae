// Stand-in for UnityEngine's Random (the Unity engine is not here): plain C#, headless.
// Seedable with InitState; the first seed comes from UNITY_RANDOM_SEED when set, else from the clock.
using System;

namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random(InitialSeed());

		static int InitialSeed() {
			int seed;
			string env = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
			return int.TryParse(env, out seed) ? seed : Environment.TickCount;
		}

		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int minInclusive, int maxExclusive) {
			if (maxExclusive <= minInclusive) return minInclusive;
			return rng.Next(minInclusive, maxExclusive);
		}
		public static float Range(float minInclusive, float maxInclusive) {
			return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
		}
	}
}
