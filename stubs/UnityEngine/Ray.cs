// Stands in for the Unity engine: Ray and RaycastHit.
namespace UnityEngine
{
	/// <summary>A half line: an origin and a unit direction.</summary>
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		/// <summary>
		/// Read-only here, unlike Unity, where both can also be set.
		/// </summary>
		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
	}

	/// <summary>What a ray cast hit: the distance along the ray and the collider.</summary>
	public struct RaycastHit
	{
		private float m_Distance;
		private Collider m_Collider;

		internal RaycastHit(float fDistance, Collider coCollider)
		{
			m_Distance = fDistance;
			m_Collider = coCollider;
		}

		public float distance { get { return m_Distance; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody coBody = rigidbody;
				if (coBody != null)
				{
					return coBody.transform;
				}
				return m_Collider != null ? m_Collider.transform : null;
			}
		}
	}
}
