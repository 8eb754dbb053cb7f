// Stands in for the Unity engine: Vector3.
using System;

namespace UnityEngine
{
	/// <summary>A point or direction in the engine's left-handed, Y-up space.</summary>
	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize()
		{
			this = Normalize(this);
		}

		public static Vector3 Normalize(Vector3 value)
		{
			float fMag = value.magnitude;
			if (fMag > kEpsilon)
			{
				return value / fMag;
			}
			return zero;
		}

		public static float Dot(Vector3 lhs, Vector3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		/// <summary>The unsigned angle in degrees between two directions.</summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			float fDenominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (fDenominator < 1e-15f)
			{
				return 0f;
			}
			float fDot = Mathf.Clamp(Dot(from, to) / fDenominator, -1f, 1f);
			return (float)Math.Acos(fDot) * Mathf.Rad2Deg;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Min(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z));
		}

		public static Vector3 Max(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z));
		}

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			return LerpUnclamped(from, to, Mathf.Clamp01(t));
		}

		public static Vector3 LerpUnclamped(Vector3 from, Vector3 to, float t)
		{
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}

		/// <summary>Turns the direction and blends the length: the engine's spherical interpolation of vectors.</summary>
		public static Vector3 Slerp(Vector3 from, Vector3 to, float t)
		{
			t = Mathf.Clamp01(t);
			float fFromMag = from.magnitude;
			float fToMag = to.magnitude;
			if (fFromMag < kEpsilon || fToMag < kEpsilon)
			{
				return LerpUnclamped(from, to, t);
			}
			Vector3 vFrom = from / fFromMag;
			Vector3 vTo = to / fToMag;
			float fMag = fFromMag + (fToMag - fFromMag) * t;
			float fDot = Mathf.Clamp(Dot(vFrom, vTo), -1f, 1f);
			if (fDot > 1f - kEpsilon)
			{
				return LerpUnclamped(vFrom, vTo, t).normalized * fMag;
			}
			if (fDot < -1f + kEpsilon)
			{
				// Opposite directions: turn about any axis at right angles to them.
				Vector3 vAxis = Cross(vFrom, right);
				if (vAxis.sqrMagnitude < kEpsilon)
				{
					vAxis = Cross(vFrom, up);
				}
				return Quaternion.AngleAxis(180f * t, vAxis.normalized) * vFrom * fMag;
			}
			float fAngle = (float)Math.Acos(fDot);
			Vector3 vOrtho = (vTo - vFrom * fDot).normalized;
			Vector3 vDir = vFrom * (float)Math.Cos(fAngle * t) + vOrtho * (float)Math.Sin(fAngle * t);
			return vDir * fMag;
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		/// <summary>The critically damped spring of the engine, moving toward the target without overshooting it.</summary>
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float fOmega = 2f / smoothTime;
			float fX = fOmega * deltaTime;
			float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
			Vector3 vChange = current - target;
			Vector3 vOriginalTarget = target;
			float fMaxChange = maxSpeed * smoothTime;
			float fMaxChangeSq = fMaxChange * fMaxChange;
			float fSqrMag = vChange.sqrMagnitude;
			if (fSqrMag > fMaxChangeSq)
			{
				vChange = vChange / (float)Math.Sqrt(fSqrMag) * fMaxChange;
			}
			target = current - vChange;
			Vector3 vTemp = (currentVelocity + fOmega * vChange) * deltaTime;
			currentVelocity = (currentVelocity - fOmega * vTemp) * fExp;
			Vector3 vOutput = target + (vChange + vTemp) * fExp;
			// Do not overshoot the target.
			if (Dot(vOriginalTarget - current, vOutput - vOriginalTarget) > 0f)
			{
				vOutput = vOriginalTarget;
				currentVelocity = (vOutput - vOriginalTarget) / deltaTime;
			}
			return vOutput;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a)
		{
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		/// <summary>Equal when closer than 1e-5, as the engine compares them.</summary>
		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			return (lhs - rhs).sqrMagnitude < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Only this typed Equals is defined here, unlike Unity, which also overrides
		/// Equals(object) and GetHashCode, so a boxed comparison or a hash key in this stub falls
		/// back to the default value-type behaviour.
		/// </summary>
		public bool Equals(Vector3 other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
