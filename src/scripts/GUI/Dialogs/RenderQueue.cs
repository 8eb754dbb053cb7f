/*
 * Shifts the renderer's material render queue by an offset from the queue read at the first set,
 * so a new offset replaces the old one instead of adding to it.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour
{
    public int _Offset = 0;

    private int m_nOffset = 0;
    private int m_nBaseQueue = -1;

    public int Offset
    {
        get
        {
            return m_nOffset;
        }
        set
        {
            m_nOffset = value;

            if (m_nBaseQueue < 0)
            {
                m_nBaseQueue = renderer.material.renderQueue;
            }

            renderer.material.renderQueue = m_nBaseQueue + m_nOffset;
        }
    }

    void Awake()
    {
        Offset = _Offset;
    }
}
