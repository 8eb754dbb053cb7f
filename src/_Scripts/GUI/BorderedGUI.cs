/*
 * Generates a nine-slice quad mesh so that borders keep a fixed size while the middle stretches to
 * Wymiary. Build allocates a 4x4 vertex grid and its 54 triangle indices. It then creates a fresh
 * Mesh and calls UpdateSize to place and anchor the vertices and UpdateUVs to map them onto a
 * texture region. Finally it gives the mesh white vertex colours and assigns it to the cached
 * MeshFilter. Subclasses override these three virtual methods to build other layouts.
 */
using UnityEngine;
 
[AddComponentMenu("Scripts/GUI/BorderedGUI")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BorderedGUI : MonoBehaviour
{
    public enum eZaczepienie {LewyGorny, PrawyGorny, LewyDolny, PrawyDolny, Center}

    /// <summary>
    /// UV region of the texture to slice; UvStart.y is measured down from the top, because
    /// UpdateUVs maps it as 1 - y.
    /// </summary>
    public Vector2 UvStart = default(Vector2);
	public Vector2 UvWidth = default(Vector2);
    
    /// <summary>
    /// Border thickness in local units, used on both ends of each axis; the middle column has zero
    /// width once 2 * BorderWidth.x reaches Wymiary.x.
    /// </summary>
    public Vector2 BorderWidth;
	/// <summary>
	/// The same border thickness in UV units within the UvStart/UvWidth region.
	/// </summary>
	public Vector2 BorderWidthUV;

    [HideInInspector]
    public Vector2 Pozycja = default(Vector2); // position in part of screen that depends on eZaczepienie ( top left, bottom right etc)
    public Vector2 Wymiary = default(Vector2);
    public eZaczepienie Zaczepienie;

    /// <summary>
    /// Changing the width rebuilds the whole mesh, not just the vertex positions.
    /// </summary>
    public float Szerokosc { get { return Wymiary.x; } set { Wymiary.x = value; Build(); } }

	protected Vector3[] newVertices;
	protected Vector3[] newNormals;
	protected int[] newTriangles;
	protected Vector2[] newUVs;

	protected Mesh mesh;
	protected float org_pos;
	protected MeshFilter m_COMeshFilter;


                
	//-------------------------------------------
	void Awake() 
	{
		// Cached before Build, because Build ends by assigning its mesh to this filter.
		m_COMeshFilter = GetComponent<MeshFilter>();
		Build();

    }


	public virtual void Build()
	{
		// Vertex index is row * 4 + column; rows run bottom to top and columns left to right.
		newVertices = new Vector3[16];
		newNormals = new Vector3[16];
		newUVs = new Vector2[16];
		
		// 3 cols, 3 rows, 2 tris per square
		newTriangles = new int[9 * 3 * 2];

		// Each block of six indices fills one cell of row j, e.g. for j = 1 the first cell is (4,
		// 9, 5) and (4, 8, 9).
		int nTriangleIndex = 0;
		for(int j = 0; j != 3; j++)
		{
			newTriangles[nTriangleIndex++] = 0 + j*4 ;
			newTriangles[nTriangleIndex++] = 5 + j*4;
			newTriangles[nTriangleIndex++] = 1 + j*4;

			newTriangles[nTriangleIndex++] = 0 + j*4;
			newTriangles[nTriangleIndex++] = 4 + j*4;
			newTriangles[nTriangleIndex++] = 5 + j*4;

			newTriangles[nTriangleIndex++] = 1 + j*4;
			newTriangles[nTriangleIndex++] = 6 + j*4;
			newTriangles[nTriangleIndex++] = 2 + j*4;

			newTriangles[nTriangleIndex++] = 1 + j*4;
			newTriangles[nTriangleIndex++] = 5 + j*4;
			newTriangles[nTriangleIndex++] = 6 + j*4;

			newTriangles[nTriangleIndex++] = 2 + j*4;
			newTriangles[nTriangleIndex++] = 7 + j*4;
			newTriangles[nTriangleIndex++] = 3 + j*4;

			newTriangles[nTriangleIndex++] = 2 + j*4;
			newTriangles[nTriangleIndex++] = 6 + j*4;
			newTriangles[nTriangleIndex++] = 7 + j*4;
		}

		// Each rebuild destroys the previous Mesh instead of leaving it allocated.
		if (mesh != null)
		{
			Destroy(mesh);
			mesh = null;
		}
		mesh = new Mesh();
		
		// Vertices must be on the mesh before SetTriangles, which rejects indices beyond the
		// vertex count.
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

	/// <summary>
	/// Needs Build to have allocated newUVs and mesh. Example: UvStart = (0.25, 0.1), UvWidth =
	/// (0.5, 0.4) and BorderWidthUV = (0.05, 0.05) give U columns 0.25, 0.3, 0.7, 0.75 and V rows
	/// 0.9, 0.85, 0.55, 0.5, so vertex row 0 samples the top of the region.
	/// </summary>
	public virtual void UpdateUVs()
	{
		float yVal = 1 - UvStart.y;

		newUVs[0] = new Vector2(UvStart.x, yVal);
		newUVs[1] = new Vector2(UvStart.x + BorderWidthUV.x, yVal);
		newUVs[2] = new Vector2(UvStart.x + UvWidth.x - BorderWidthUV.x, yVal);
		newUVs[3] = new Vector2(UvStart.x + UvWidth.x, yVal);
		yVal = 1 - UvStart.y - BorderWidthUV.y;
		newUVs[4] = new Vector2(UvStart.x, yVal);
		newUVs[5] = new Vector2(UvStart.x + BorderWidthUV.x, yVal);
		newUVs[6] = new Vector2(UvStart.x + UvWidth.x - BorderWidthUV.x, yVal);
		newUVs[7] = new Vector2(UvStart.x + UvWidth.x, yVal);
		yVal = 1 - UvStart.y - UvWidth.y + BorderWidthUV.y;
		newUVs[8] = new Vector2(UvStart.x, yVal);
		newUVs[9] = new Vector2(UvStart.x + BorderWidthUV.x, yVal);
		newUVs[10] = new Vector2(UvStart.x + UvWidth.x - BorderWidthUV.x, yVal);
		newUVs[11] = new Vector2(UvStart.x + UvWidth.x, yVal);
		yVal = 1 - UvStart.y - UvWidth.y;
		newUVs[12] = new Vector2(UvStart.x, yVal);
		newUVs[13] = new Vector2(UvStart.x + BorderWidthUV.x, yVal);
		newUVs[14] = new Vector2(UvStart.x + UvWidth.x - BorderWidthUV.x, yVal);
		newUVs[15] = new Vector2(UvStart.x + UvWidth.x, yVal);

		mesh.uv = newUVs;
	}

	/// <summary>
	/// Needs Build to have allocated newVertices and mesh; the grid is first built from (0, 0) and
	/// then shifted by the anchor offset.
	/// </summary>
	public virtual void UpdateSize()
	{
		float yVal = 0;

		newVertices[0] = new Vector3(0, yVal , 0);
		newVertices[1] = new Vector3(BorderWidth.x, yVal, 0);
		newVertices[2] = new Vector3(Wymiary.x - BorderWidth.x, yVal, 0);
		newVertices[3] = new Vector3(Wymiary.x, yVal, 0);
		yVal = BorderWidth.y;
		newVertices[4] = new Vector3(0, yVal, 0);
		newVertices[5] = new Vector3(BorderWidth.x, yVal, 0);
		newVertices[6] = new Vector3(Wymiary.x - BorderWidth.x, yVal, 0);
		newVertices[7] = new Vector3(Wymiary.x, yVal, 0);
		yVal = Wymiary.y - BorderWidth.y;
		newVertices[8] = new Vector3(0, yVal, 0);
		newVertices[9] = new Vector3(BorderWidth.x, yVal, 0);
		newVertices[10] = new Vector3(Wymiary.x - BorderWidth.x, yVal, 0);
		newVertices[11] = new Vector3(Wymiary.x, yVal, 0);
		yVal = Wymiary.y;
		newVertices[12] = new Vector3(0, yVal, 0);
		newVertices[13] = new Vector3(BorderWidth.x, yVal, 0);
		newVertices[14] = new Vector3(Wymiary.x - BorderWidth.x, yVal, 0);
		newVertices[15] = new Vector3(Wymiary.x, yVal, 0);

        // Set starting positions
        Vector2 v2Org = Pozycja;

        // LewyGorny has no case, so Pozycja is used as is. Example: Center with Pozycja (100, 50)
        // and Wymiary (40, 20) gives an origin of (80, 40), so the mesh spans x 80 to 120 and y 40
        // to 60.
        switch (Zaczepienie) 
        {
        case eZaczepienie.Center: v2Org.x -= Wymiary.x / 2f; v2Org.y -= Wymiary.y / 2f; break;
        case eZaczepienie.PrawyGorny: v2Org.x -= Wymiary.x; break;
        case eZaczepienie.LewyDolny: v2Org.y -= Wymiary.y; break;
        case eZaczepienie.PrawyDolny: v2Org.x -= Wymiary.x; v2Org.y -= Wymiary.y; break;
        }

		// Widac przesuniecie jest odwrotne niz powinno (tzn gorna czesci sa u gory)
        for (int i = 0; i != 16; i++)
        {
            newVertices[i].x += v2Org.x;
            newVertices[i].y += v2Org.y;
        }

		mesh.vertices = newVertices;
	}



    //-------------------------------------------
    void OnDrawGizmos()
    {
    }
}
