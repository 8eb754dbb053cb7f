// Stands in for the Unity engine: Matrix4x4.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A 4x4 matrix acting on column vectors (<c>m03, m13, m23</c> hold a translation); projections follow the
	/// OpenGL convention of the engine: eye space looks down -Z and clip space z runs from -1 (near) to 1 (far).
	/// </summary>
	public struct Matrix4x4
	{
		public float m00;
		public float m10;
		public float m20;
		public float m30;
		public float m01;
		public float m11;
		public float m21;
		public float m31;
		public float m02;
		public float m12;
		public float m22;
		public float m32;
		public float m03;
		public float m13;
		public float m23;
		public float m33;

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		/// <summary>Column-major index, as the engine numbers the elements.</summary>
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 mResult = new Matrix4x4();
				mResult.m00 = 1f;
				mResult.m11 = 1f;
				mResult.m22 = 1f;
				mResult.m33 = 1f;
				return mResult;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 mResult = new Matrix4x4();
			for (int nRow = 0; nRow < 4; nRow++)
			{
				for (int nColumn = 0; nColumn < 4; nColumn++)
				{
					float fSum = 0f;
					for (int k = 0; k < 4; k++)
					{
						fSum += lhs[nRow, k] * rhs[k, nColumn];
					}
					mResult[nRow, nColumn] = fSum;
				}
			}
			return mResult;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			Vector4 vResult;
			vResult.x = lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w;
			vResult.y = lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w;
			vResult.z = lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w;
			vResult.w = lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w;
			return vResult;
		}

		/// <summary>Transforms a point with the full matrix, dividing by w.</summary>
		public Vector3 MultiplyPoint(Vector3 v)
		{
			Vector3 vResult;
			vResult.x = m00 * v.x + m01 * v.y + m02 * v.z + m03;
			vResult.y = m10 * v.x + m11 * v.y + m12 * v.z + m13;
			vResult.z = m20 * v.x + m21 * v.y + m22 * v.z + m23;
			float fW = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			fW = 1f / fW;
			vResult.x *= fW;
			vResult.y *= fW;
			vResult.z *= fW;
			return vResult;
		}

		/// <summary>Transforms a point with the rotation, scale and translation only (no projection).</summary>
		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			Vector3 vResult;
			vResult.x = m00 * v.x + m01 * v.y + m02 * v.z + m03;
			vResult.y = m10 * v.x + m11 * v.y + m12 * v.z + m13;
			vResult.z = m20 * v.x + m21 * v.y + m22 * v.z + m23;
			return vResult;
		}

		/// <summary>Transforms a direction: no translation.</summary>
		public Vector3 MultiplyVector(Vector3 v)
		{
			Vector3 vResult;
			vResult.x = m00 * v.x + m01 * v.y + m02 * v.z;
			vResult.y = m10 * v.x + m11 * v.y + m12 * v.z;
			vResult.z = m20 * v.x + m21 * v.y + m22 * v.z;
			return vResult;
		}

		public Vector4 GetRow(int index)
		{
			// Unlike Unity, whose GetRow throws IndexOutOfRangeException with "Invalid row index!"
			// for a row outside 0 to 3, this stub reads the row through the element indexer. Such
			// a row still throws, but with the "Invalid matrix index!" message. For example, row 4
			// reads m01, m02 and m03, then fails on element 16.
			return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 mResult = new Matrix4x4();
			mResult.m00 = v.x;
			mResult.m11 = v.y;
			mResult.m22 = v.z;
			mResult.m33 = 1f;
			return mResult;
		}

		/// <summary>Translation, rotation and scale: scales first, then rotates, then moves (each column is an axis, scaled and turned).</summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 vX = q * new Vector3(s.x, 0f, 0f);
			Vector3 vY = q * new Vector3(0f, s.y, 0f);
			Vector3 vZ = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 mResult = identity;
			mResult.m00 = vX.x;
			mResult.m10 = vX.y;
			mResult.m20 = vX.z;
			mResult.m01 = vY.x;
			mResult.m11 = vY.y;
			mResult.m21 = vY.z;
			mResult.m02 = vZ.x;
			mResult.m12 = vZ.y;
			mResult.m22 = vZ.z;
			mResult.m03 = pos.x;
			mResult.m13 = pos.y;
			mResult.m23 = pos.z;
			return mResult;
		}

		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 mResult = identity;
			mResult.m00 = 2f / (right - left);
			mResult.m11 = 2f / (top - bottom);
			mResult.m22 = -2f / (zFar - zNear);
			mResult.m03 = -(right + left) / (right - left);
			mResult.m13 = -(top + bottom) / (top - bottom);
			mResult.m23 = -(zFar + zNear) / (zFar - zNear);
			return mResult;
		}

		/// <summary>A perspective projection; fov is the vertical field of view in degrees.</summary>
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float fCot = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float fDepth = zNear - zFar;
			Matrix4x4 mResult = new Matrix4x4();
			mResult.m00 = fCot / aspect;
			mResult.m11 = fCot;
			mResult.m22 = (zFar + zNear) / fDepth;
			mResult.m23 = 2f * zFar * zNear / fDepth;
			mResult.m32 = -1f;
			return mResult;
		}

		/// <summary>The inverse matrix, or the zero matrix when there is none.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				float[] a = new float[16];
				for (int i = 0; i < 16; i++)
				{
					a[i] = this[i];
				}
				float[] inv = new float[16];
				inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
				inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
				inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
				inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
				inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
				inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
				inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
				inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
				inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
				inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
				inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
				inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
				inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
				inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
				inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
				inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
				double dDet = (double)a[0] * inv[0] + (double)a[1] * inv[4] + (double)a[2] * inv[8] + (double)a[3] * inv[12];
				Matrix4x4 mResult = new Matrix4x4();
				if (dDet == 0.0 || double.IsNaN(dDet))
				{
					return mResult;
				}
				float fInvDet = (float)(1.0 / dDet);
				for (int i = 0; i < 16; i++)
				{
					mResult[i] = inv[i] * fInvDet;
				}
				return mResult;
			}
		}

		public override string ToString()
		{
			System.Globalization.CultureInfo coCulture = System.Globalization.CultureInfo.InvariantCulture;
			return string.Format(coCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
