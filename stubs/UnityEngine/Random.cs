// Stand-in for UnityEngine.Random: xorshift128 with a fixed start seed, so runs repeat. PlayerLoop.Reset reseeds.
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;
		static Random() { Reseed(); }

		internal static void Reseed() { s0 = 12345u; s1 = s0 * 1812433253u + 1u; s2 = s1 * 1812433253u + 1u; s3 = s2 * 1812433253u + 1u; }
		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
		}
		/// <summary>0..1, both ends included (as Unity).</summary>
		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
		public static float Range(float min, float max) => min + (max - min) * value;
		/// <summary>min..max-1; min when max &lt;= min.</summary>
		public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
