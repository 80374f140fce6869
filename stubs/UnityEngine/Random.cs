// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): the global random source, over System.Random.
namespace UnityEngine {
	public static class Random {
		static System.Random s_Random = new System.Random();
		static int s_Seed;

		/// <summary>Setting the seed restarts the sequence, so the same seed gives the same numbers.</summary>
		public static int seed {
			get { return s_Seed; }
			set { s_Seed = value; s_Random = new System.Random(value); }
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value { get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); } }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in [min, max): max is excluded; min when the two are equal.
		/// When max is below min the result lies in (max, min].</summary>
		public static int Range(int min, int max) {
			if (min == max) return min;
			if (min < max) return (int)(min + (long)(s_Random.NextDouble() * ((long)max - min)));
			return (int)(min - (long)(s_Random.NextDouble() * ((long)min - max)));
		}

		/// <summary>A point inside the sphere of radius 1.</summary>
		public static Vector3 insideUnitSphere {
			get {
				while (true) {
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
