// Stands in for the Unity engine: GeometryUtility.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// <summary>
		/// The six planes of the camera's view volume, normals pointing inward, in the engine's order:
		/// left, right, bottom, top, near, far.
		/// </summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 mViewProjection = camera.projectionMatrix * camera.worldToCameraMatrix;
			Vector4 vRow0 = mViewProjection.GetRow(0);
			Vector4 vRow1 = mViewProjection.GetRow(1);
			Vector4 vRow2 = mViewProjection.GetRow(2);
			Vector4 vRow3 = mViewProjection.GetRow(3);
			return new Plane[]
			{
				MakePlane(vRow3 + vRow0),
				MakePlane(vRow3 - vRow0),
				MakePlane(vRow3 + vRow1),
				MakePlane(vRow3 - vRow1),
				MakePlane(vRow3 + vRow2),
				MakePlane(vRow3 - vRow2)
			};
		}

		private static Plane MakePlane(Vector4 vCoefficients)
		{
			Vector3 vNormal = new Vector3(vCoefficients.x, vCoefficients.y, vCoefficients.z);
			float fLength = vNormal.magnitude;
			Plane coPlane = new Plane();
			if (fLength > 0f)
			{
				coPlane.normal = vNormal / fLength;
				coPlane.distance = vCoefficients.w / fLength;
			}
			return coPlane;
		}
	}
}
