// Stands in for the Unity engine: Mathf.
using System;

namespace UnityEngine
{
	/// <summary>Float math in the engine's terms: angles of the trigonometric functions are in radians, the *Angle helpers in degrees.</summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI * 2f / 360f;
		public const float Rad2Deg = 360f / (PI * 2f);
		public const float Epsilon = float.Epsilon;

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}

		public static float Cos(float f)
		{
			return (float)Math.Cos(f);
		}

		public static float Asin(float f)
		{
			return (float)Math.Asin(f);
		}

		public static float Acos(float f)
		{
			return (float)Math.Acos(f);
		}

		public static float Atan(float f)
		{
			return (float)Math.Atan(f);
		}

		public static float Atan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static int Abs(int value)
		{
			return Math.Abs(value);
		}

		public static float Pow(float f, float p)
		{
			return (float)Math.Pow(f, p);
		}

		public static float Floor(float f)
		{
			return (float)Math.Floor(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		/// <summary>Rounds to the nearest integer, halves to the even one (as the engine does).</summary>
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		/// <summary>1 for zero and positive values, -1 for negative ones.</summary>
		public static float Sign(float f)
		{
			return f >= 0f ? 1f : -1f;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static float LerpUnclamped(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		/// <summary>Where value lies between from and to, clamped to [0, 1]; 0 when from equals to.</summary>
		public static float InverseLerp(float from, float to, float value)
		{
			if (from == to)
			{
				return 0f;
			}
			return Clamp01((value - from) / (to - from));
		}

		/// <summary>Equal within a small relative tolerance.</summary>
		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		}

		/// <summary>t wrapped into [0, length).</summary>
		public static float Repeat(float t, float length)
		{
			return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
		}

		/// <summary>t bounced back and forth between 0 and length.</summary>
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}

		/// <summary>The shortest signed difference in degrees from current to target, in (-180, 180].</summary>
		public static float DeltaAngle(float current, float target)
		{
			float fDelta = Repeat(target - current, 360f);
			if (fDelta > 180f)
			{
				fDelta -= 360f;
			}
			return fDelta;
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		/// <summary>The critically damped spring of the engine, moving toward the target without overshooting it.</summary>
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float fOmega = 2f / smoothTime;
			float fX = fOmega * deltaTime;
			float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
			float fChange = current - target;
			float fOriginalTarget = target;
			float fMaxChange = maxSpeed * smoothTime;
			fChange = Clamp(fChange, -fMaxChange, fMaxChange);
			target = current - fChange;
			float fTemp = (currentVelocity + fOmega * fChange) * deltaTime;
			currentVelocity = (currentVelocity - fOmega * fTemp) * fExp;
			float fOutput = target + (fChange + fTemp) * fExp;
			if (fOriginalTarget - current > 0f == fOutput > fOriginalTarget)
			{
				fOutput = fOriginalTarget;
				currentVelocity = (fOutput - fOriginalTarget) / deltaTime;
			}
			return fOutput;
		}

		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDampAngle(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			target = current + DeltaAngle(current, target);
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
		}

		/// <summary>Smooth 2D gradient noise in about [0, 1], equal to 0.5 on whole coordinates.</summary>
		public static float PerlinNoise(float x, float y)
		{
			int nX = (int)Math.Floor(x);
			int nY = (int)Math.Floor(y);
			float fX = x - nX;
			float fY = y - nY;
			float fU = Fade(fX);
			float fV = Fade(fY);
			int nXi = nX & 255;
			int nYi = nY & 255;
			int nAA = s_Permutation[s_Permutation[nXi] + nYi];
			int nAB = s_Permutation[s_Permutation[nXi] + nYi + 1];
			int nBA = s_Permutation[s_Permutation[nXi + 1] + nYi];
			int nBB = s_Permutation[s_Permutation[nXi + 1] + nYi + 1];
			float fX1 = LerpUnclamped(Grad(nAA, fX, fY), Grad(nBA, fX - 1f, fY), fU);
			float fX2 = LerpUnclamped(Grad(nAB, fX, fY - 1f), Grad(nBB, fX - 1f, fY - 1f), fU);
			float fNoise = LerpUnclamped(fX1, fX2, fV);
			// The result is clamped to [0, 1], whereas the engine's noise can come out slightly
			// below 0 or slightly above 1.
			return Clamp01(fNoise * 0.5f + 0.5f);
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6f - 15f) + 10f);
		}

		private static float Grad(int nHash, float x, float y)
		{
			switch (nHash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// <summary>
		/// The noise comes from this stub's own shuffled table, so its values need not equal the
		/// engine's at the same coordinates; code should rely only on the noise being smooth and
		/// the same from run to run.
		/// </summary>
		private static readonly int[] s_Permutation = BuildPermutation();

		private static int[] BuildPermutation()
		{
			int[] aTable = new int[512];
			int[] aBase = new int[256];
			for (int i = 0; i < 256; i++)
			{
				aBase[i] = i;
			}
			// A fixed shuffle, so that the noise is the same on every run.
			System.Random coRandom = new System.Random(1337);
			for (int i = 255; i > 0; i--)
			{
				int j = coRandom.Next(i + 1);
				int nTemp = aBase[i];
				aBase[i] = aBase[j];
				aBase[j] = nTemp;
			}
			for (int i = 0; i < 512; i++)
			{
				aTable[i] = aBase[i & 255];
			}
			return aTable;
		}
	}
}
