/*
 * Builds a one-quad mesh for the MeshFilter on Awake and rebuilds it on each GenerateQuad call,
 * reusing the same Mesh. The quad spans x from 0 to the width and is centred on y, with _UVs
 * mapped to its corners. Example: size (2, 1) gives x 0..2 and y -0.5..0.5.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class IDT_MeshQuad : MonoBehaviour
{
	public Vector2 _QuadSize = Vector2.one;
	public Rect _UVs = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	private Mesh m_coMesh = null;

	void Awake()
	{
		GenerateQuad();
	}

	public void GenerateQuad()
	{
		if (m_coMesh == null)
		{
			m_coMesh = new Mesh();
			GetComponent<MeshFilter>().mesh = m_coMesh;
		}

		float fHalfHeight = _QuadSize.y * 0.5f;

		m_coMesh.vertices = new Vector3[]
		{
			new Vector3(0.0f, -fHalfHeight, 0.0f),
			new Vector3(0.0f, fHalfHeight, 0.0f),
			new Vector3(_QuadSize.x, fHalfHeight, 0.0f),
			new Vector3(_QuadSize.x, -fHalfHeight, 0.0f),
		};

		m_coMesh.uv = new Vector2[]
		{
			new Vector2(_UVs.xMin, _UVs.yMin),
			new Vector2(_UVs.xMin, _UVs.yMax),
			new Vector2(_UVs.xMax, _UVs.yMax),
			new Vector2(_UVs.xMax, _UVs.yMin),
		};

		m_coMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		m_coMesh.RecalculateBounds();
	}
}
