// Stands in for the Unity engine: Mesh and MeshFilter (the geometry is held, and its bounds and normals computed; nothing is drawn).
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		// The arrays are only ever replaced, never changed in place: the getters give copies, as the engine does.
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[][] m_SubMeshes = new int[][] { new int[0] };
		Bounds m_Bounds;

		// The filter whose `mesh` made this instance (see MeshFilter.mesh).
		internal MeshFilter m_InstanceOwner;

		public Mesh()
		{
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.m_Vertices = m_Vertices;
			copy.m_Normals = m_Normals;
			copy.m_Uv = m_Uv;
			copy.m_Colors = m_Colors;
			copy.m_SubMeshes = (int[][])m_SubMeshes.Clone();
			copy.m_Bounds = m_Bounds;
			return copy;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Length; }
			set
			{
				int nCount = Math.Max(1, value);
				int[][] subMeshes = new int[nCount][];
				for (int i = 0; i < nCount; i++)
				{
					subMeshes[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
				}
				m_SubMeshes = subMeshes;
			}
		}

		// All the sub-meshes' triangles, one after the other; setting them makes one sub-mesh and recomputes the bounds, as the engine does.
		public int[] triangles
		{
			get
			{
				int nTotal = 0;
				foreach (int[] sub in m_SubMeshes)
				{
					nTotal += sub.Length;
				}
				int[] result = new int[nTotal];
				int nAt = 0;
				foreach (int[] sub in m_SubMeshes)
				{
					Array.Copy(sub, 0, result, nAt, sub.Length);
					nAt += sub.Length;
				}
				return result;
			}
			set
			{
				int[] indices = value ?? new int[0];
				if (!CheckIndices(indices))
				{
					return;
				}
				m_SubMeshes = new int[][] { (int[])indices.Clone() };
				RecalculateBounds();
			}
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Length)
			{
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			int[] indices = triangles ?? new int[0];
			if (!CheckIndices(indices))
			{
				return;
			}
			int[][] subMeshes = (int[][])m_SubMeshes.Clone();
			subMeshes[submesh] = (int[])indices.Clone();
			m_SubMeshes = subMeshes;
			RecalculateBounds();
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new int[][] { new int[0] };
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 vMin = m_Vertices[0];
			Vector3 vMax = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				vMin = Vector3.Min(vMin, v);
				vMax = Vector3.Max(vMax, v);
			}
			Bounds result = new Bounds();
			result.SetMinMax(vMin, vMax);
			m_Bounds = result;
		}

		// Each vertex gets the normalised sum of the normals of the triangles it belongs to.
		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[m_Vertices.Length];
			foreach (int[] sub in m_SubMeshes)
			{
				for (int i = 0; i + 2 < sub.Length; i += 3)
				{
					int a = sub[i];
					int b = sub[i + 1];
					int c = sub[i + 2];
					Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
					normals[a] += face;
					normals[b] += face;
					normals[c] += face;
				}
			}
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = normals[i].normalized;
			}
			m_Normals = normals;
		}

		// Reordering for the GPU changes nothing that can be read back.
		public void Optimize()
		{
		}

		public void UploadMeshData(bool markNoLogerReadable)
		{
		}

		bool CheckIndices(int[] indices)
		{
			if (indices.Length % 3 != 0)
			{
				Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
				return false;
			}
			foreach (int index in indices)
			{
				if (index < 0 || index >= m_Vertices.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return false;
				}
			}
			return true;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_SharedMesh;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
		}

		// The first read makes this filter its own copy of the shared mesh (or a new empty mesh), as the engine does.
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh == null)
				{
					m_SharedMesh = new Mesh();
					m_SharedMesh.m_InstanceOwner = this;
				}
				else if (!ReferenceEquals(m_SharedMesh.m_InstanceOwner, this))
				{
					Mesh instance = m_SharedMesh.Copy();
					instance.name = m_SharedMesh.name + " Instance";
					instance.m_InstanceOwner = this;
					m_SharedMesh = instance;
				}
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; }
		}
	}
}
