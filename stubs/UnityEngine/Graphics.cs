// Stands in for the Unity engine: Graphics and Gizmos (nothing is drawn: the calls are taken and dropped; the gizmo colour and matrix are held).
using System;

namespace UnityEngine
{
	public sealed class Graphics
	{
		/// <summary>
		/// Each Blit leaves dest unchanged here, unlike Unity, where Blit copies source into dest
		/// through the material's shader.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera)
		{
		}
	}

	public sealed class Gizmos
	{
		static Color s_Color = Color.white;
		static Matrix4x4 s_Matrix = Matrix4x4.identity;

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return s_Matrix; }
			set { s_Matrix = value; }
		}

		internal static void Reset()
		{
			s_Color = Color.white;
			s_Matrix = Matrix4x4.identity;
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawIcon(Vector3 center, string name)
		{
		}

		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
		{
		}
	}
}
