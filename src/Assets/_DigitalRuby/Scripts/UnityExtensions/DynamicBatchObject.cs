/*
 * Rebuilds one mesh every frame, with a unit quad for each registered node. Each quad is placed by
 * the node's world transform and textured with the node's animated UVs or with default UVs
 * covering the whole texture. Nodes arrive through AddNode and RemoveNode, and the list order
 * fixes the vertex order. Index, vertex and UV buffers persist across frames and are rebuilt or
 * grown only when the node count changes. It also keeps per-second averages of the rebuild cost in
 * milliseconds.
 */
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class DynamicBatchObject : MonoBehaviour
{
    public GameObject _GameObject;
    public Material _Material;

    private int[] m_Triangles;
    private Vector4[] m_Vertices;
    private Vector2[] m_UV;
    private int m_MaxVerts = 8192;
    private int m_MaxIndices = 6144;

    private MeshFilter m_MeshFilter;
    private Mesh m_Mesh;

    private List<DynamicBatchNode> m_BatchNodes = new List<DynamicBatchNode>();

    private float m_fPrevBatchDumpTime;
    private float m_fBatchTime;
    private float m_fBatchPrepareTime;

    public float m_fTotalBatchTime;
    public float m_fTotalBatchPrepareTime;
    private int m_nFrames;

    public float BatchTime
    {
        get { return m_fBatchTime; }
    }

    public float BatchPrepareTime
    {
        get { return m_fBatchPrepareTime; }
    }

    private void Init()
    {
        m_MeshFilter = gameObject.GetComponent<MeshFilter>();
        m_Mesh = new Mesh();

        m_Vertices = new Vector4[4];
        m_UV = new Vector2[4];
        m_Triangles = new int[6] { 0, 1, 2, 0, 2, 3 };

        float halfWidth = 0.5f;
        m_Vertices[0] = new Vector4(-halfWidth, -halfWidth, 0, 1);
        m_Vertices[1] = new Vector4(-halfWidth, halfWidth, 0, 1);
        m_Vertices[2] = new Vector4(halfWidth, halfWidth, 0, 1);
        m_Vertices[3] = new Vector4(halfWidth, -halfWidth, 0, 1);

        // Default UVs line up with corners p1 to p4 in Update: bottom-left, top-left, top-right,
        // bottom-right.
        m_UV[0] = new Vector2(0, 0);
        m_UV[1] = new Vector2(0, 1);
        m_UV[2] = new Vector2(1, 1);
        m_UV[3] = new Vector2(1, 0);
    }

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Multiplies the matrix by (x, y, 0, 1), dropping the point's z and the perspective row. For
    /// example, a pure translation by (2, 3, 0) moves (-0.5, 0.5) to (1.5, 3.5, 0).
    /// </summary>
    private Vector3 TransformVertex(Matrix4x4 matrix, Vector3 vPoint)
    {
        Vector3 vAnswer;

        vAnswer.x = (vPoint.x * matrix.m00) + (vPoint.y * matrix.m01) + (matrix.m03);
        vAnswer.y = (vPoint.x * matrix.m10) + (vPoint.y * matrix.m11) + (matrix.m13);
        vAnswer.z = (vPoint.x * matrix.m20) + (vPoint.y * matrix.m21) + (matrix.m23);

        return vAnswer;
    }

    private void TransformVertex(ref Matrix4x4 matrix, Vector3 vPoint, ref Vector3 vOut)
    {
        vOut.x = (vPoint.x * matrix.m00) + (vPoint.y * matrix.m01) + (matrix.m03);
        vOut.y = matrix.m13;
        vOut.z = (vPoint.x * matrix.m20) + (vPoint.y * matrix.m21) + (matrix.m23);
    }

    /// <summary>
    /// Buffers reused between frames. vertices and uv only grow, so after nodes are removed they
    /// may hold more entries than the triangles reference.
    /// </summary>
    private Vector3[] vertices = null;
    private Vector2[] uv = null;
    private int[] triangles = null;

    void Update()
    {
        float t1 = Time.realtimeSinceStartup;

        int nNodes = m_BatchNodes.Count;
        int nIndices = nNodes * 6;
        int nVertices = nNodes * 4;
        int iIndices = 0;

        float halfWidthInv;

        halfWidthInv = 0.5f;

        // POINTS OF SPRITE
        Vector3 p1 = new Vector3(-halfWidthInv, -halfWidthInv, 0);
        Vector3 p2 = new Vector3(-halfWidthInv, halfWidthInv, 0);
        Vector3 p3 = new Vector3(halfWidthInv, halfWidthInv, 0);
        Vector3 p4 = new Vector3(halfWidthInv, -halfWidthInv, 0);

        // Indices are rebuilt only when the node count changes. Node i uses vertices 4i to 4i+3 as
        // triangles (0,1,2) and (0,2,3); for example, node 1 gives 4,5,6,4,6,7.
        if (triangles == null || triangles.Length != nIndices)
        {
            m_Mesh.Clear(true);
            triangles = new int[nIndices];
            int index = 0;

            for (int i = 0; i < nNodes; ++i)
            {
                triangles[iIndices++] = index;
                triangles[iIndices++] = index + 1;
                triangles[iIndices++] = index + 2;
                triangles[iIndices++] = index;
                triangles[iIndices++] = index + 2;
                triangles[iIndices++] = index + 3;

                index += 4;

            }
        }

        // CREATE A LIST OF VERTICES AND UVs OF EACH SPRITE
        if (vertices == null || vertices.Length < nVertices)
        {
            vertices = new Vector3[nVertices];
        }

        if (uv == null || uv.Length < nVertices)
        {
            uv = new Vector2[nVertices];
        }

        int iVertices = 0;
        // A null entry writes no vertices and does not advance iVertices.
        for (int i = 0; i < nNodes; ++i)
        {
            DynamicBatchNode sprite = m_BatchNodes[i];
            if (sprite != null)
            {
                Matrix4x4 trMat = sprite.CoTransform.localToWorldMatrix;

                Vector2[] currentUv = sprite.IsAnimated ? sprite.UV : m_UV;

                vertices[iVertices] = TransformVertex(trMat, p1);
                uv[iVertices++] = currentUv[0];

                vertices[iVertices] = TransformVertex(trMat, p2);
                uv[iVertices++] = currentUv[1];

                vertices[iVertices] = TransformVertex(trMat, p3);
                uv[iVertices++] = currentUv[2];

                vertices[iVertices] = TransformVertex(trMat, p4);
                uv[iVertices++] = currentUv[3];
            }
        }

        m_fTotalBatchPrepareTime += (float)(Time.realtimeSinceStartup - t1);

        // The indices are cleared first, so with no nodes the mesh keeps no triangles and draws
        // nothing.
        m_Mesh.triangles = null;
        m_Mesh.UploadMeshData(false);

        if (nIndices > 0)
        {
            // CREATE MESH AND ASSIGN
            m_Mesh.vertices = vertices;
            m_Mesh.uv = uv;
            m_Mesh.colors = null;
            m_Mesh.normals = null;
            m_Mesh.triangles = triangles;
            m_Mesh.Optimize();
            m_Mesh.RecalculateBounds();
            m_Mesh.UploadMeshData(false);
        }
        m_MeshFilter.mesh = m_Mesh;

        float t2 = Time.realtimeSinceStartup;
        m_fTotalBatchTime += (float)(t2 - t1);
        m_nFrames++;

        // Once at least a second of real time has passed since the last report, the sums become
        // milliseconds per frame and then reset. For example, 0.05 s over 50 frames gives 1 ms.
        if (t2 >= m_fPrevBatchDumpTime + 1f)
        {
            m_fBatchTime = 1000f * m_fTotalBatchTime / (float)m_nFrames;
            m_fBatchPrepareTime = 1000f * m_fTotalBatchPrepareTime / (float)m_nFrames;

            m_fTotalBatchTime = 0;
            m_fTotalBatchPrepareTime = 0;
            m_fPrevBatchDumpTime = t2;
            m_nFrames = 0;
        }
    }

    /// <summary>
    /// There is no duplicate check: a node added twice is drawn twice, and RemoveNode takes out
    /// only one occurrence.
    /// </summary>
    public void AddNode(DynamicBatchNode node)
    {
        m_BatchNodes.Add(node);
    }

    public void RemoveNode(DynamicBatchNode node)
    {
        m_BatchNodes.Remove(node);
    }
}
