// Stands in for the Unity engine: Physics (ray casts against the scene's colliders).
using System;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>
		/// Casts the ray against every enabled collider of the active objects whose layer is in layerMask
		/// and gives the nearest hit within distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool bHit = false;
			float fNearest = float.PositiveInfinity;
			foreach (Collider coCollider in Object.FindObjectsOfType<Collider>())
			{
				if (((1 << coCollider.gameObject.layer) & layerMask) == 0)
				{
					continue;
				}
				RaycastHit coHit;
				if (coCollider.Raycast(ray, out coHit, distance) && coHit.distance < fNearest)
				{
					fNearest = coHit.distance;
					hitInfo = coHit;
					bHit = true;
				}
			}
			return bHit;
		}
	}
}
