// Stands in for the Unity engine: Quaternion.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A rotation. Euler angles are in degrees and apply about Z first, then X, then Y (the engine's order);
	/// <c>q * v</c> rotates a vector and <c>a * b</c> applies b first, then a.
	/// </summary>
	public struct Quaternion
	{
		public const float kEpsilon = 1e-6f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float fX = rotation.x * 2f;
			float fY = rotation.y * 2f;
			float fZ = rotation.z * 2f;
			float fXX = rotation.x * fX;
			float fYY = rotation.y * fY;
			float fZZ = rotation.z * fZ;
			float fXY = rotation.x * fY;
			float fXZ = rotation.x * fZ;
			float fYZ = rotation.y * fZ;
			float fWX = rotation.w * fX;
			float fWY = rotation.w * fY;
			float fWZ = rotation.w * fZ;
			Vector3 vResult;
			vResult.x = (1f - (fYY + fZZ)) * point.x + (fXY - fWZ) * point.y + (fXZ + fWY) * point.z;
			vResult.y = (fXY + fWZ) * point.x + (1f - (fXX + fZZ)) * point.y + (fYZ - fWX) * point.z;
			vResult.z = (fXZ - fWY) * point.x + (fYZ + fWX) * point.y + (1f - (fXX + fYY)) * point.z;
			return vResult;
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		/// <summary>The angle in degrees between two rotations.</summary>
		public static float Angle(Quaternion a, Quaternion b)
		{
			float fDot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return fDot > 1f - kEpsilon ? 0f : (float)Math.Acos(fDot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 vAxis = axis.normalized;
			if (vAxis.sqrMagnitude < Vector3.kEpsilon)
			{
				return identity;
			}
			float fHalf = angle * Mathf.Deg2Rad * 0.5f;
			float fSin = (float)Math.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(fHalf));
		}

		/// <summary>Rotates z degrees about Z, then x degrees about X, then y degrees about Y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			float fHx = x * Mathf.Deg2Rad * 0.5f;
			float fHy = y * Mathf.Deg2Rad * 0.5f;
			float fHz = z * Mathf.Deg2Rad * 0.5f;
			Quaternion qX = new Quaternion((float)Math.Sin(fHx), 0f, 0f, (float)Math.Cos(fHx));
			Quaternion qY = new Quaternion(0f, (float)Math.Sin(fHy), 0f, (float)Math.Cos(fHy));
			Quaternion qZ = new Quaternion(0f, 0f, (float)Math.Sin(fHz), (float)Math.Cos(fHz));
			return qY * qX * qZ;
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		/// <summary>The rotation as Euler angles in degrees, each in [0, 360).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				// Rows of the rotation matrix R = Ry * Rx * Rz.
				float fSinX = -2f * (y * z - w * x);
				float fX, fY, fZ;
				if (fSinX >= 0.99999f || fSinX <= -0.99999f)
				{
					// Gimbal lock: looking straight up or down; put all the turn into Y.
					fX = (fSinX > 0f ? 0.5f : -0.5f) * (float)Math.PI;
					fZ = 0f;
					float fM00 = 1f - 2f * (y * y + z * z);
					float fM01 = 2f * (x * y - w * z);
					fY = (float)Math.Atan2(fSinX > 0f ? fM01 : -fM01, fM00);
				}
				else
				{
					fX = (float)Math.Asin(fSinX);
					fY = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					fZ = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				return new Vector3(MakePositive(fX * Mathf.Rad2Deg), MakePositive(fY * Mathf.Rad2Deg), MakePositive(fZ * Mathf.Rad2Deg));
			}
		}

		private static float MakePositive(float fDegrees)
		{
			fDegrees %= 360f;
			if (fDegrees < 0f)
			{
				fDegrees += 360f;
			}
			if (fDegrees >= 360f - 1e-4f)
			{
				fDegrees = 0f;
			}
			return fDegrees;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float fSqr = Dot(rotation, rotation);
			if (fSqr < 1e-20f)
			{
				return identity;
			}
			float fInv = 1f / fSqr;
			return new Quaternion(-rotation.x * fInv, -rotation.y * fInv, -rotation.z * fInv, rotation.w * fInv);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		/// <summary>The rotation whose Z axis points along forward and whose Y axis lies toward upwards.</summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 vZ = forward.normalized;
			if (vZ.sqrMagnitude < Vector3.kEpsilon)
			{
				return identity;
			}
			Vector3 vX = Vector3.Cross(upwards, vZ);
			if (vX.sqrMagnitude < 1e-10f)
			{
				// Up and forward are parallel: keep the turn from Z to forward.
				return FromToRotation(Vector3.forward, vZ);
			}
			vX.Normalize();
			Vector3 vY = Vector3.Cross(vZ, vX);
			return FromAxes(vX, vY, vZ);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 vFrom = fromDirection.normalized;
			Vector3 vTo = toDirection.normalized;
			float fDot = Vector3.Dot(vFrom, vTo);
			if (fDot >= 1f - kEpsilon)
			{
				return identity;
			}
			if (fDot <= -1f + kEpsilon)
			{
				Vector3 vAxis = Vector3.Cross(Vector3.right, vFrom);
				if (vAxis.sqrMagnitude < 1e-6f)
				{
					vAxis = Vector3.Cross(Vector3.up, vFrom);
				}
				return AngleAxis(180f, vAxis);
			}
			Vector3 vCross = Vector3.Cross(vFrom, vTo);
			Quaternion qResult = new Quaternion(vCross.x, vCross.y, vCross.z, 1f + fDot);
			return Normalize(qResult);
		}

		/// <summary>The rotation taking the unit axes to the given orthonormal columns.</summary>
		private static Quaternion FromAxes(Vector3 vX, Vector3 vY, Vector3 vZ)
		{
			float fM00 = vX.x, fM01 = vY.x, fM02 = vZ.x;
			float fM10 = vX.y, fM11 = vY.y, fM12 = vZ.y;
			float fM20 = vX.z, fM21 = vY.z, fM22 = vZ.z;
			float fTrace = fM00 + fM11 + fM22;
			Quaternion qResult;
			if (fTrace > 0f)
			{
				float fS = (float)Math.Sqrt(fTrace + 1f) * 2f;
				qResult = new Quaternion((fM21 - fM12) / fS, (fM02 - fM20) / fS, (fM10 - fM01) / fS, 0.25f * fS);
			}
			else if (fM00 > fM11 && fM00 > fM22)
			{
				float fS = (float)Math.Sqrt(1f + fM00 - fM11 - fM22) * 2f;
				qResult = new Quaternion(0.25f * fS, (fM01 + fM10) / fS, (fM02 + fM20) / fS, (fM21 - fM12) / fS);
			}
			else if (fM11 > fM22)
			{
				float fS = (float)Math.Sqrt(1f + fM11 - fM00 - fM22) * 2f;
				qResult = new Quaternion((fM01 + fM10) / fS, 0.25f * fS, (fM12 + fM21) / fS, (fM02 - fM20) / fS);
			}
			else
			{
				float fS = (float)Math.Sqrt(1f + fM22 - fM00 - fM11) * 2f;
				qResult = new Quaternion((fM02 + fM20) / fS, (fM12 + fM21) / fS, 0.25f * fS, (fM10 - fM01) / fS);
			}
			return Normalize(qResult);
		}

		private static Quaternion Normalize(Quaternion q)
		{
			float fMag = (float)Math.Sqrt(Dot(q, q));
			if (fMag < 1e-20f)
			{
				return identity;
			}
			return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
		}

		/// <summary>Blends componentwise along the shorter arc and normalizes; t is clamped to [0, 1].</summary>
		public static Quaternion Lerp(Quaternion from, Quaternion to, float t)
		{
			t = Mathf.Clamp01(t);
			if (Dot(from, to) < 0f)
			{
				to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
			}
			return Normalize(new Quaternion(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t, from.w + (to.w - from.w) * t));
		}

		/// <summary>Turns at a constant rate along the shorter arc; t is clamped to [0, 1].</summary>
		public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
		{
			t = Mathf.Clamp01(t);
			float fDot = Dot(from, to);
			if (fDot < 0f)
			{
				fDot = -fDot;
				to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
			}
			if (fDot > 0.9995f)
			{
				return Lerp(from, to, t);
			}
			float fTheta = (float)Math.Acos(fDot);
			float fSin = (float)Math.Sin(fTheta);
			float fA = (float)Math.Sin((1f - t) * fTheta) / fSin;
			float fB = (float)Math.Sin(t * fTheta) / fSin;
			return Normalize(new Quaternion(from.x * fA + to.x * fB, from.y * fA + to.y * fB, from.z * fA + to.z * fB, from.w * fA + to.w * fB));
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
