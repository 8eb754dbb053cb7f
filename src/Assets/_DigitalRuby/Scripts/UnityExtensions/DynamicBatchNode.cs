/*
 * Marks a sprite for batching. On Awake it hides its own renderer and announces itself with its
 * shared material. On destroy it announces its removal with that same cached material, so the
 * listener finds the same batch.
 */
using System;

using UnityEngine;

public class DynamicBatchNode : MonoBehaviour
{
    public int _SortingOrder;

    private Transform m_CoTransform;
    private MeshFilter m_MeshFilter;
    private Material m_Material;
    private IDT_QuadSpriteAnimations m_Sprite;

    public Transform CoTransform
    {
        get { return m_CoTransform; }
    }

    public bool IsAnimated
    {
        get { return m_Sprite != null; }
    }

    public Vector2[] UV
    {
        // Valid only when IsAnimated is true, because m_Sprite is null otherwise; the batch object
        // checks IsAnimated before reading it.
        get { return m_Sprite.UV; }
    }

    public static event Action<DynamicBatchNode, Material> CreateNodeEvent;
    public static event Action<DynamicBatchNode, Material> DestroyNodeEvent;

	// Use this for initialization
    void Awake()
    {
        m_CoTransform = transform;
        m_MeshFilter = gameObject.GetComponent<MeshFilter>();
        m_Sprite = gameObject.GetComponent<IDT_QuadSpriteAnimations>();

        renderer.enabled = false;
        m_Material = renderer.sharedMaterial;

        if (CreateNodeEvent != null)
        {
            CreateNodeEvent(this, m_Material);
        }
    }

    void OnDestroy()
    {
        if (DestroyNodeEvent != null)
        {
            DestroyNodeEvent(this, m_Material);
        }
    }
}
