// Stands in for the Unity engine: Plane.
namespace UnityEngine
{
	/// <summary>A plane: the points p with Dot(normal, p) + distance == 0; the normal side is positive.</summary>
	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		/// <summary>Signed distance: positive on the side the normal points to.</summary>
		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(m_Normal, inPt) + m_Distance;
		}

		/// <summary>
		/// Where along the ray it meets the plane. True only in front of the origin; enter is still set
		/// (negative) when the plane is behind, and 0 when the ray is parallel to it.
		/// </summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float fVDot = Vector3.Dot(ray.direction, m_Normal);
			float fNDot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(fVDot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = fNDot / fVDot;
			return enter > 0f;
		}
	}
}
