/*
 * Builds a flat ribbon mesh along a polyline, with one quad per segment and each end pushed
 * sideways by _LineWidth times that point's width. SetPoints hides the object when it gets fewer
 * than two points. When the point count changes, it calls RebuildMesh to allocate vertices, UVs
 * and triangles and hand the mesh to the MeshFilter; otherwise it only moves the cached vertices
 * in place. The object starts hidden from Awake.
 */
using System.Collections.Generic;

using UnityEngine;




public class GUILineRenderer : MonoBehaviour
{
	/// <summary>
	/// pos is a position in mesh space; width scales _LineWidth at that point.
	/// </summary>
	public class GUILinePoint
	{
		public Vector3 pos;
		public float width;

		public GUILinePoint(Vector3 p, float w)
		{
			pos = p;
			width = w;

		}
	}
	public float _LineWidth = 1f;

	Mesh m_Mesh = null;
	MeshFilter m_COMeshFilter = null;

	Vector3[] m_Vertices;
	int[] m_Triangles;
	
	int m_nPoints = 0;

	void Awake()
	{
		gameObject.SetActive(false);
		
		m_COMeshFilter = GetComponent<MeshFilter>();

	}

	//-------------------------------------------------
	public void SetPoints(List<GUILinePoint> vPoints)
	{
		if (vPoints.Count > 1)
		{
			gameObject.SetActive(true);
			
			if (vPoints.Count != m_nPoints)
			{
				RebuildMesh(vPoints);
			}
			else
			{
				Vector3 dir;
				Vector3 cross;
				int nIndex = 0;
				
				for (int nPoint = 0; nPoint < vPoints.Count - 1; nPoint++)
				{
					dir = vPoints[nPoint + 1].pos - vPoints[nPoint].pos;
					// Rotating the segment 90° about Y gives a sideways vector in the XZ plane:
					// from (0,0,0) to (2,0,0) with width 1, the vertices are (0,0,-1), (2,0,-1),
					// (0,0,1) and (2,0,1). Coincident points give a zero offset and a collapsed
					// quad.
					dir = Quaternion.Euler(0f, 90f, 0f) * dir;
					dir = dir.normalized * _LineWidth;
				
					cross = dir * -1f;					
					
					// Each segment owns four vertices of its own: nIndex and nIndex+1 on one side
					// at start and end, and nIndex+2 and nIndex+3 on the other.
					nIndex = nPoint * 4;
					
					m_Vertices[nIndex] = vPoints[nPoint].pos + dir * vPoints[nPoint].width;
					m_Vertices[nIndex + 1] = vPoints[nPoint + 1].pos + dir * vPoints[nPoint + 1].width;
					
					m_Vertices[nIndex + 2] = vPoints[nPoint].pos + cross * vPoints[nPoint].width;
					m_Vertices[nIndex + 3] = vPoints[nPoint + 1].pos + cross * vPoints[nPoint + 1].width;
				}	
				
				m_Mesh.vertices = m_Vertices;
				m_Mesh.triangles = m_Triangles;
	
				m_Mesh.RecalculateBounds();
			}	
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	//-------------------------------------------------
	void RebuildMesh(List<GUILinePoint> vPoints)
	{
		// Recorded so that SetPoints can tell whether a later list fits the cached arrays.
		m_nPoints = vPoints.Count;
		
		Vector3[] vertices = new Vector3[(vPoints.Count - 1) * 4];
		Vector2[] uv = new Vector2[(vPoints.Count - 1) * 4];
		int[] triangles = new int[(vPoints.Count - 1) * 6];
		
		Vector3 dir;
		Vector3 cross;
		
		int nIndex = 0;
		int nTri = 0;
		
		for (int nPoint = 0; nPoint < vPoints.Count - 1; nPoint++)
		{
			dir = vPoints[nPoint + 1].pos - vPoints[nPoint].pos;
			dir = Quaternion.Euler(0f, 90f, 0f) * dir;
			dir = dir.normalized * _LineWidth;

			cross = dir * -1f;
			
			nIndex = nPoint * 4;
			nTri = nPoint * 6;
			
			vertices[nIndex] = vPoints[nPoint].pos + dir * vPoints[nPoint].width;
			vertices[nIndex + 1] = vPoints[nPoint + 1].pos + dir * vPoints[nPoint + 1].width;
			
			vertices[nIndex + 2] = vPoints[nPoint].pos + cross * vPoints[nPoint].width;
			vertices[nIndex + 3] = vPoints[nPoint + 1].pos + cross * vPoints[nPoint + 1].width;
			

			// The offset side gets v=1 and the segment start gets u=0, so the texture stretches
			// once across every segment.
			uv[nIndex] = new Vector2(0f, 1f);
			uv[nIndex + 1] = new Vector2(1f, 1f);	
			uv[nIndex + 2] = new Vector2(0f, 0f);			
			uv[nIndex + 3] = new Vector2(1f, 0f);
			
			// Two triangles per quad, at local indices (2,3,1) and (2,1,0).
			triangles[nTri] = nIndex + 2;
			triangles[nTri + 1] = nIndex + 3;
			triangles[nTri + 2] = nIndex + 1;
			
			triangles[nTri + 3] = nIndex + 2;
			triangles[nTri + 4] = nIndex + 1;
			triangles[nTri + 5] = nIndex;
		}
		
		if (!m_Mesh)
		{
			m_Mesh = new Mesh();
		}
		
		m_Mesh.vertices = vertices;
		m_Mesh.uv = uv;		
		m_Mesh.triangles = triangles;
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
		m_Mesh.name = "GUI_LINE";
		
		if (m_COMeshFilter.mesh != null)
		{
			Destroy(m_COMeshFilter.mesh);
			m_COMeshFilter.mesh = null;
		}
		
		
		m_COMeshFilter.mesh = m_Mesh;
		
		// Caching these arrays lets SetPoints overwrite positions without reallocating while the
		// point count stays the same.
		m_Vertices = vertices;
		m_Triangles = triangles;
	}
	
	void OnDestroy()
	{
		Destroy(m_Mesh);
	}
}
