/*
 * Steps a frame counter through a sprite sheet at a fixed frame time. UV returns the four corner
 * UVs of the current cell in the same corner order as IDT_MeshQuad's vertices.
 */
using UnityEngine;

public class IDT_QuadSpriteAnimations : MonoBehaviour
{
    public int _Columns = 1;
    public int _Rows = 1;
    public int _NumFrames = 1;
    public float _FrameTime = 0.1f;

    private int m_nFrame = 0;
    private float m_fTimer = 0.0f;
    private Vector2[] m_vUV = new Vector2[4];

    public Vector2[] UV
    {
        get
        {
            int nColumns = Mathf.Max(1, _Columns);
            int nRows = Mathf.Max(1, _Rows);
            float fWidth = 1.0f / nColumns;
            float fHeight = 1.0f / nRows;
            float fLeft = (m_nFrame % nColumns) * fWidth;
            // Cells go left to right, then top to bottom. Example: with 4 columns and 2 rows,
            // frame 5 gives left 0.25 and bottom 0, the second cell of the lower row.
            float fBottom = 1.0f - ((m_nFrame / nColumns) % nRows + 1) * fHeight;

            m_vUV[0] = new Vector2(fLeft, fBottom);
            m_vUV[1] = new Vector2(fLeft, fBottom + fHeight);
            m_vUV[2] = new Vector2(fLeft + fWidth, fBottom + fHeight);
            m_vUV[3] = new Vector2(fLeft + fWidth, fBottom);

            // The same array is refilled on every read.
            return m_vUV;
        }
    }

    void Update()
    {
        if (_FrameTime <= 0.0f || _NumFrames <= 1)
        {
            return;
        }

        m_fTimer += Time.deltaTime;

        // Several frames may pass in one long update: a frame time of 0.1 and a delta of 0.25
        // advance two frames and keep 0.05.
        while (m_fTimer >= _FrameTime)
        {
            m_fTimer -= _FrameTime;
            m_nFrame = (m_nFrame + 1) % _NumFrames;
        }
    }
}
