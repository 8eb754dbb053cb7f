// Stands in for the Unity engine: Collider, BoxCollider, SphereCollider and Rigidbody.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A shape that rays can hit and that raises trigger messages (TriggerPhysics). Nothing is simulated: colliders answer ray casts
	/// (their own Raycast and Physics.Raycast) and report their world bounds.
	/// </summary>
	public class Collider : Component
	{
		private bool m_bEnabled = true;

		/// <summary>A disabled collider is hit by no ray.</summary>
		public bool enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				Transform coTransform = transform;
				while (coTransform != null)
				{
					Rigidbody coBody = coTransform.GetComponent<Rigidbody>();
					if (coBody != null)
					{
						return coBody;
					}
					coTransform = coTransform.parent;
				}
				return null;
			}
		}

		/// <summary>The world-space box around the shape.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		/// <summary>
		/// Casts the ray against this collider alone. A ray that starts inside the shape does not hit it,
		/// nor does one when the collider is disabled or its object inactive.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!m_bEnabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			float fDistance;
			if (!RaycastShape(ray, out fDistance) || fDistance > distance)
			{
				return false;
			}
			hitInfo = new RaycastHit(fDistance, this);
			return true;
		}

		internal virtual bool RaycastShape(Ray ray, out float fDistance)
		{
			fDistance = 0f;
			return false;
		}
	}

	/// <summary>A box of the given size around center, in the object's space (so it turns and scales with it).</summary>
	public class BoxCollider : Collider
	{
		private Vector3 m_vCenter = Vector3.zero;
		private Vector3 m_vSize = Vector3.one;

		public Vector3 center
		{
			get { return m_vCenter; }
			set { m_vCenter = value; }
		}

		public Vector3 size
		{
			get { return m_vSize; }
			set { m_vSize = value; }
		}

		public override Bounds bounds
		{
			get
			{
				Matrix4x4 mLocalToWorld = transform.localToWorldMatrix;
				Vector3 vHalf = m_vSize * 0.5f;
				Vector3 vExtents = new Vector3(
					Math.Abs(mLocalToWorld.m00 * vHalf.x) + Math.Abs(mLocalToWorld.m01 * vHalf.y) + Math.Abs(mLocalToWorld.m02 * vHalf.z),
					Math.Abs(mLocalToWorld.m10 * vHalf.x) + Math.Abs(mLocalToWorld.m11 * vHalf.y) + Math.Abs(mLocalToWorld.m12 * vHalf.z),
					Math.Abs(mLocalToWorld.m20 * vHalf.x) + Math.Abs(mLocalToWorld.m21 * vHalf.y) + Math.Abs(mLocalToWorld.m22 * vHalf.z));
				return new Bounds(mLocalToWorld.MultiplyPoint3x4(m_vCenter), vExtents * 2f);
			}
		}

		internal override bool RaycastShape(Ray ray, out float fDistance)
		{
			fDistance = 0f;
			Matrix4x4 mWorldToLocal = transform.localToWorldMatrix.inverse;
			// In the box's space the ray keeps its parameter: a point at t there is the point at t in the world.
			Vector3 vOrigin = mWorldToLocal.MultiplyPoint3x4(ray.origin);
			Vector3 vDirection = mWorldToLocal.MultiplyVector(ray.direction);
			if (vDirection.sqrMagnitude < 1e-20f)
			{
				return false;
			}
			Vector3 vHalf = new Vector3(Math.Abs(m_vSize.x), Math.Abs(m_vSize.y), Math.Abs(m_vSize.z)) * 0.5f;
			Vector3 vMin = m_vCenter - vHalf;
			Vector3 vMax = m_vCenter + vHalf;
			float fNear = float.NegativeInfinity;
			float fFar = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float fOrigin = vOrigin[i];
				float fDir = vDirection[i];
				if (Math.Abs(fDir) < 1e-12f)
				{
					if (fOrigin < vMin[i] || fOrigin > vMax[i])
					{
						return false;
					}
					continue;
				}
				float fT1 = (vMin[i] - fOrigin) / fDir;
				float fT2 = (vMax[i] - fOrigin) / fDir;
				fNear = Math.Max(fNear, Math.Min(fT1, fT2));
				fFar = Math.Min(fFar, Math.Max(fT1, fT2));
				if (fNear > fFar)
				{
					return false;
				}
			}
			if (fNear < 0f)
			{
				// Starting inside the box (or behind it): no hit.
				return false;
			}
			fDistance = fNear;
			return true;
		}
	}

	/// <summary>A sphere around center in the object's space; its radius grows with the largest axis of the object's scale.</summary>
	public class SphereCollider : Collider
	{
		private Vector3 m_vCenter = Vector3.zero;
		private float m_fRadius = 0.5f;

		public Vector3 center
		{
			get { return m_vCenter; }
			set { m_vCenter = value; }
		}

		public float radius
		{
			get { return m_fRadius; }
			set { m_fRadius = value; }
		}

		private Vector3 WorldCenter
		{
			get { return transform.localToWorldMatrix.MultiplyPoint3x4(m_vCenter); }
		}

		private float WorldRadius
		{
			get
			{
				Vector3 vScale = transform.lossyScale;
				return Math.Abs(m_fRadius) * Math.Max(Math.Abs(vScale.x), Math.Max(Math.Abs(vScale.y), Math.Abs(vScale.z)));
			}
		}

		public override Bounds bounds
		{
			get
			{
				float fRadius = WorldRadius;
				return new Bounds(WorldCenter, new Vector3(fRadius, fRadius, fRadius) * 2f);
			}
		}

		internal override bool RaycastShape(Ray ray, out float fDistance)
		{
			fDistance = 0f;
			Vector3 vCenter = WorldCenter;
			float fRadius = WorldRadius;
			Vector3 vToOrigin = ray.origin - vCenter;
			float fC = vToOrigin.sqrMagnitude - fRadius * fRadius;
			if (fC <= 0f)
			{
				// Starting inside the sphere: no hit.
				return false;
			}
			float fB = Vector3.Dot(vToOrigin, ray.direction);
			if (fB > 0f)
			{
				return false;
			}
			float fDisc = fB * fB - fC;
			if (fDisc < 0f)
			{
				return false;
			}
			fDistance = -fB - (float)Math.Sqrt(fDisc);
			return true;
		}
	}

	/// <summary>
	/// A body that the physics would move. Nothing is simulated here: the settings are kept for the game to read,
	/// and forces are not applied.
	/// </summary>
	public class Rigidbody : Component
	{
		private bool m_bDetectCollisions = true;

		public bool detectCollisions
		{
			get { return m_bDetectCollisions; }
			set { m_bDetectCollisions = value; }
		}

		/// <summary>The center of the body's colliders, or its position when it has none.</summary>
		public Vector3 worldCenterOfMass
		{
			get
			{
				// Every collider counts once, whatever its size, where Unity weights the colliders
				// by their volume.
				Collider[] aColliders = GetComponentsInChildren<Collider>();
				Vector3 vSum = Vector3.zero;
				int nCount = 0;
				foreach (Collider coCollider in aColliders)
				{
					if (coCollider.attachedRigidbody == this)
					{
						vSum += coCollider.bounds.center;
						nCount++;
					}
				}
				return nCount > 0 ? vSum / nCount : transform.position;
			}
		}

		/// <summary>No simulation runs, so the force moves nothing.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
		}
	}
}
