/*
 * Builds a one-row, twelve-vertex strip centered on the local origin, made of five quads: left
 * border, left stretch, fixed-width center, right stretch and right border. Build overrides the
 * base grid, so the base's own calls to Build (in Awake and in the Szerokosc setter) produce this
 * strip. UpdateSize places the columns and UpdateUVs maps them across the full texture width.
 * Pozycja, Zaczepienie and UvStart are not used here.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/BorderedGUI")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class BorderedGUIStart : BorderedGUI
{
	/// <summary>
	/// Width of the center quad in local units; it stays centered on x = 0 whatever Wymiary.x is.
	/// </summary>
	public float _CenterWidth;
	/// <summary>
	/// UV width of the center quad; the two stretch quads split whatever UV width is left after
	/// both borders.
	/// </summary>
	public float _CenterWidthUV;

	
	//-------------------------------------------
	override public void Build()
	{
		// Vertices form six left-to-right columns of one bottom and one top vertex, and each block
		// of six indices below fills the quad between two neighbouring columns, with the same
		// winding as the base grid.
		newVertices = new Vector3[12];
		newNormals = new Vector3[12];
		newUVs = new Vector2[12];
		
		newTriangles = new int[30];

		newTriangles[0] = 0;
		newTriangles[1] = 1;
		newTriangles[2] = 2;
		
		newTriangles[3] = 0;
		newTriangles[4] = 2;
		newTriangles[5] = 3;
		
		newTriangles[6] = 3;
		newTriangles[7] = 2;
		newTriangles[8] = 4;
		
		newTriangles[9] = 3;
		newTriangles[10] = 4;
		newTriangles[11] = 5;
		
		newTriangles[12] = 5;
		newTriangles[13] = 4;
		newTriangles[14] = 6;
		
		newTriangles[15] = 5;
		newTriangles[16] = 6;
		newTriangles[17] = 7;
		
		newTriangles[18] = 7;
		newTriangles[19] = 6;
		newTriangles[20] = 8;
		
		newTriangles[21] = 7;
		newTriangles[22] = 8;
		newTriangles[23] = 9;
		
		newTriangles[24] = 9;
		newTriangles[25] = 8;
		newTriangles[26] = 10;
		
		newTriangles[27] = 9;
		newTriangles[28] = 10;
		newTriangles[29] = 11;
		
		if (mesh != null)
		{
			Destroy(mesh);
			mesh = null;
		}
		mesh = new Mesh();
		
		mesh.vertices = newVertices;
		mesh.normals = newNormals;
		
		UpdateSize();
		UpdateUVs();
		
		mesh.subMeshCount = 1;
		mesh.SetTriangles(newTriangles, 0);
		
		Color[] cols = new Color[mesh.vertexCount];
		for (int i = 0; i < mesh.vertexCount; i++)
		{
			cols[i] = Color.white;
		}
		
		mesh.colors = cols;
		mesh.RecalculateBounds();
		
		m_COMeshFilter.mesh = mesh;	
	}
	
	
	override public void UpdateUVs()
	{
		// Scale
		newUVs[0] = new Vector2(0, 0);
		newUVs[1] = new Vector2(0, 1);
		newUVs[2] = new Vector2(BorderWidthUV.x, 1);
		newUVs[3] = new Vector2(BorderWidthUV.x, 0);

		// Per-side stretch width, e.g. BorderWidthUV.x = 0.1 and _CenterWidthUV = 0.2 give (1 -
		// 0.2 - 0.2) / 2 = 0.3, so the U columns are 0, 0.1, 0.4, 0.6, 0.9, 1.
		float doubleBorderWidth = (1f-BorderWidthUV.x*2 - _CenterWidthUV)/2;
		newUVs[4] = new Vector2(BorderWidthUV.x + doubleBorderWidth, 1);
		newUVs[5] = new Vector2(BorderWidthUV.x + doubleBorderWidth, 0);
		newUVs[6] = new Vector2(1-BorderWidthUV.x - doubleBorderWidth, 1);
		newUVs[7] = new Vector2(1-BorderWidthUV.x - doubleBorderWidth, 0);
		newUVs[8] = new Vector2(1-BorderWidthUV.x, 1);
		newUVs[9] = new Vector2(1-BorderWidthUV.x, 0);
		newUVs[10] = new Vector2(1f, 1);
		newUVs[11] = new Vector2(1f, 0);
		
		mesh.uv = newUVs;
	}
	
	override public void UpdateSize()
	{
		// Example: Wymiary = (200, 40), BorderWidth.x = 20 and _CenterWidth = 60 give column x
		// values -100, -80, -30, 30, 80, 100, with y from -20 to 20.
		float yVal = -Wymiary.y/2;
		float xVal = -Wymiary.x/2;
		float halfWidth = _CenterWidth/2;
		
		newVertices[0] = new Vector3(xVal, yVal , 0);
		newVertices[1] = new Vector3(xVal, yVal+Wymiary.y, 0);
		newVertices[2] = new Vector3(xVal + BorderWidth.x, yVal+Wymiary.y, 0);
		newVertices[3] = new Vector3(xVal + BorderWidth.x, yVal, 0);
		
		newVertices[4] = new Vector3(-halfWidth, yVal+Wymiary.y, 0);
		newVertices[5] = new Vector3(-halfWidth, yVal, 0);
		newVertices[6] = new Vector3(halfWidth, yVal+Wymiary.y, 0);
		newVertices[7] = new Vector3(halfWidth, yVal, 0);
		newVertices[8] = new Vector3(xVal + Wymiary.x - BorderWidth.x , yVal+Wymiary.y, 0);
		newVertices[9] = new Vector3(xVal + Wymiary.x - BorderWidth.x , yVal, 0);
		newVertices[10] = new Vector3(xVal + Wymiary.x, yVal+Wymiary.y, 0);
		newVertices[11] = new Vector3(xVal + Wymiary.x, yVal, 0);
		
		mesh.vertices = newVertices;		
	}
	
	/// <summary>
	/// Adds a Rebuild entry to the component's context menu in the editor, so changed fields can be
	/// applied without entering play mode.
	/// </summary>
	[ContextMenu("Rebuild")]
	public void Rebuild()
	{
		Build();
	}
}
