/*
 * Builds a test scene of three columns of 40 text meshes and animates them every frame: one column
 * cycles the blue channel of its colour, one its alpha, and one shows a percentage that counts up
 * over four seconds. It also renders a camera into a square render texture shown on a quad,
 * rebuilds a ten-quad dynamic mesh each frame, and reloads the first scene on any key press.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextMeshBug : MonoBehaviour
{
	public Font _Font;
	public Material _FontMaterial;
	public Camera _CameraRT;
	public GameObject _QuadRT;
	
	private Mesh m_Mesh;
	private Vector3[] m_tVertices;
	private Vector2[] m_tUV;
	private int[] m_tTriangles;

	private List<TextMesh> m_tTextColor = new List<TextMesh>();
	private List<TextMesh> m_tTextAlpha = new List<TextMesh>();
	private List<TextMesh> m_tTextString = new List<TextMesh>();

	private RenderTexture m_RenderTexture = null;

	void Start()
	{
		// The texture is released in OnDestroy, and an aspect of 1 matches its square size.
		m_RenderTexture = new RenderTexture(512, 512, 16);
		m_RenderTexture.Create();
		_CameraRT.targetTexture = m_RenderTexture;
		_CameraRT.aspect = 1;
		_QuadRT.renderer.material.mainTexture = m_RenderTexture;
		
		// The first column starts at the top-left corner of the screen, one unit in front of this
		// object's camera.
		Vector3 vPos = camera.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, 1.0f));
		
		_FontMaterial.mainTexture.filterMode = FilterMode.Point;
		
		Vector3 vPosOrg = vPos;
		
		GameObject tmpRoot = new GameObject("Color Test");
		
		for(int i = 0 ; i < 40 ; i++)
		{			
			m_tTextColor.Add(CreateText(vPos, "TEXT COLOR", tmpRoot.transform));
			
			vPos.y -= 0.5f;
		}

		vPos.y = vPosOrg.y;
		// Each column sits 3.5 units to the right of the previous one and starts again at the top.
		vPos.x += 3.5f;
		
		tmpRoot = new GameObject("Alpha Test");
		
		for(int i = 0 ; i < 40 ; i++)
		{			
			m_tTextAlpha.Add(CreateText(vPos, "TEXT ALPHA", tmpRoot.transform));
			
			vPos.y -= 0.5f;
		}
		
		vPos.y = vPosOrg.y;
		vPos.x += 3.5f;
		
		tmpRoot = new GameObject("String Test");
		
		for(int i = 0 ; i < 40 ; i++)
		{			
			m_tTextString.Add(CreateText(vPos, "0%", tmpRoot.transform));
			
			vPos.y -= 0.5f;
		}

		m_Mesh = new Mesh();
		
		GameObject tmpMeshObject = new GameObject("Dynamic Mesh");
		
		tmpMeshObject.transform.position = Vector3.zero;

		MeshFilter tmpMeshFilter = tmpMeshObject.AddComponent<MeshFilter>();
		
		tmpMeshObject.AddComponent<MeshRenderer>();
		
		tmpMeshObject.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		
		tmpMeshFilter.mesh = m_Mesh;

		print ("Screen.sleepTimeout: " + Screen.sleepTimeout);
		// A value of -1 keeps the screen from sleeping, and the old value is printed first.
		Screen.sleepTimeout = -1;
	}
	
	void OnDestroy()
	{
		if(m_RenderTexture != null)
		{
			DestroyImmediate(m_RenderTexture);
			m_RenderTexture = null;
		}
	}
	
	void Update()
	{
		if(Input.anyKeyDown || Input.GetKeyDown(KeyCode.Joystick1Button0))
		{
			Application.LoadLevel(0);
		}
		
		// PingPong moves fColor from 0 to 1 and back over two seconds, for example 0.3 at t=0.3
		// and 0.7 at t=1.3.
		float fColor = Mathf.PingPong(Time.time * 1, 1);
		
		Color tmpColor = new Color(1.0f, 1, fColor, 1.0f);
		
		foreach(TextMesh tmpTextMesh in m_tTextColor)
		{
			tmpTextMesh.color = tmpColor;
		}
		
		tmpColor = new Color(1.0f, 1.0f, 1.0f, fColor);
		
		foreach(TextMesh tmpTextMesh in m_tTextAlpha)
		{
			tmpTextMesh.color = tmpColor;
		}

		// Repeat gives a sawtooth over four seconds, so at t=5 fColor is 0.25 and the text reads
		// 25%.
		fColor = Mathf.Repeat(Time.time * 0.25f, 1);

		foreach(TextMesh tmpTextMesh in m_tTextString)
		{
			tmpTextMesh.text = Mathf.RoundToInt(fColor * 100).ToString() + "%";
		}
		
		// Ten quads need 60 indices, two triangles of three each per quad, and 40 vertices.
		const int nQuatNum = 10;
		const int nTriangleNum = nQuatNum * 6;
		const int nVertexNum = nQuatNum * 4;
		
		// The index buffer is built once, and the length check rebuilds it only if the counts
		// change.
		if(m_tTriangles == null || m_tTriangles.Length != nTriangleNum)
		{
			m_Mesh.Clear(true);
			
			m_tTriangles = new int[nTriangleNum];
			
			int nCurrentVertex = 0;
			
			int nCurrentSet = 0;
			
			for(int i = 0 ; i < nQuatNum ; i++)
			{			
				// Each quad uses vertices n to n+3 as the triangles (n, n+1, n+2) and (n, n+2,
				// n+3), and the next quad starts at n+4.
				m_tTriangles[nCurrentSet++] = nCurrentVertex;
				m_tTriangles[nCurrentSet++] = nCurrentVertex + 1;
				m_tTriangles[nCurrentSet++] = nCurrentVertex + 2;
				
				m_tTriangles[nCurrentSet++] = nCurrentVertex;
				m_tTriangles[nCurrentSet++] = nCurrentVertex + 2;
				m_tTriangles[nCurrentSet++] = nCurrentVertex + 3;
				
				nCurrentVertex += 4;
			}
		}
		
		// Vertices and UVs keep their default zero values, and the arrays are reallocated only
		// when they are too small.
		if(m_tVertices == null || m_tVertices.Length < nVertexNum) 
			m_tVertices = new Vector3[nVertexNum];
		
		if(m_tUV == null || m_tUV.Length < nVertexNum) 
			m_tUV = new Vector2[nVertexNum];
		
		// Vertices are assigned before triangles so that the indices refer to vertices that
		// already exist.
		m_Mesh.vertices = m_tVertices;
		m_Mesh.uv = m_tUV;
		
		m_Mesh.SetTriangles(m_tTriangles, 0);
		m_Mesh.RecalculateBounds();
	}

	void OnGUI()
	{
		GUI.Label(new Rect(Screen.width - 100, 0, 100, 20), Time.time.ToString());
	}
	
	TextMesh CreateText(Vector3 vPosition, string strText, Transform coTransformParent)
	{
		GameObject tmpGameObject = new GameObject("Text");
		
		tmpGameObject.transform.position = vPosition;
		tmpGameObject.transform.parent = coTransformParent;
		
		TextMesh tmpTextMesh = tmpGameObject.AddComponent<TextMesh>();
		
		tmpTextMesh.font = _Font;
		((Renderer)tmpTextMesh.renderer).sharedMaterial = _FontMaterial;
		tmpTextMesh.text = strText;
		tmpTextMesh.characterSize = 0.75f;
		tmpTextMesh.color = Color.white;
		
		return tmpTextMesh;
	}
}
