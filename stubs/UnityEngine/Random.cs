// Stands in for the Unity engine: Random.
using System;

namespace UnityEngine
{
	/// <summary>The engine's random numbers: one xorshift128 sequence, seeded from the clock at start.</summary>
	public static class Random
	{
		private static uint s_nX;
		private static uint s_nY;
		private static uint s_nZ;
		private static uint s_nW;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		/// <summary>Restarts the sequence from a seed: the same seed gives the same numbers.</summary>
		private static void InitState(int seed)
		{
			s_nX = (uint)seed;
			s_nY = s_nX * 1812433253u + 1u;
			s_nZ = s_nY * 1812433253u + 1u;
			s_nW = s_nZ * 1812433253u + 1u;
		}

		private static uint NextUInt()
		{
			uint t = s_nX ^ (s_nX << 11);
			s_nX = s_nY;
			s_nY = s_nZ;
			s_nZ = s_nW;
			s_nW = s_nW ^ (s_nW >> 19) ^ t ^ (t >> 8);
			return s_nW;
		}

		/// <summary>A number in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		/// <summary>A number in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			float t = value;
			return min * (1f - t) + max * t;
		}

		/// <summary>An integer in [min, max): max excluded; min when they are equal (and in (max, min] when min is greater).</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + (long)(NextUInt() % (ulong)((long)max - min)));
			}
			if (min > max)
			{
				return (int)(min - (long)(NextUInt() % (ulong)((long)min - max)));
			}
			return min;
		}

		/// <summary>A point in the ball of radius 1, evenly spread.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 vPoint = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (vPoint.sqrMagnitude <= 1f)
					{
						return vPoint;
					}
				}
			}
		}

		/// <summary>A point on the sphere of radius 1, evenly spread.</summary>
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 vPoint = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float fSqr = vPoint.sqrMagnitude;
					if (fSqr <= 1f && fSqr > 1e-6f)
					{
						return vPoint / (float)Math.Sqrt(fSqr);
					}
				}
			}
		}
	}
}
