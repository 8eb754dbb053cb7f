/*
 * Groups sprite nodes by material and gives each material one batch object that draws all of them
 * as a single mesh. Nodes announce themselves through static events on DynamicBatchNode. The
 * manager subscribes to them in Awake, finds or creates the batch object for the node's material,
 * and hands the node to it. A node whose Awake runs before this Awake raises its event with no
 * listener and is never batched.
 */
using System.Collections.Generic;

using UnityEngine;

public class DynamicBatchManager : TSingleton<DynamicBatchManager>
{
    public class SimpleMesh
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
    }

    // Key => Sprites that share material.
    private Dictionary<Material, DynamicBatchObject> m_BatchDict = new Dictionary<Material, DynamicBatchObject>();

	// Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        DynamicBatchNode.CreateNodeEvent += EvCreateNode;
        DynamicBatchNode.DestroyNodeEvent += EvDestroyNode;
    }

    protected override void OnDestroy()
    {
        DynamicBatchNode.CreateNodeEvent -= EvCreateNode;
        DynamicBatchNode.DestroyNodeEvent -= EvDestroyNode;

        m_BatchDict.Clear();

        base.OnDestroy();
    }

	// Update is called once per frame
	void Update () 
    {
	}

    private void EvCreateNode(DynamicBatchNode node, Material material)
    {
        DynamicBatchObject batchObject = null;

        if (m_BatchDict.ContainsKey(material))
        {
            batchObject = m_BatchDict[material];
        }
        else
        {
            // The first node seen for a material sets the batch's render queue and layer. For
            // example, sorting order 5 gives queue 3005, and later nodes with other orders join
            // the same batch unchanged.
            GameObject go = new GameObject(material.name, typeof(DynamicBatchObject));
            go.renderer.material = material;
            go.renderer.material.renderQueue = 3000 + node._SortingOrder;
            go.transform.parent = this.transform;
            go.layer = node.gameObject.layer;
            batchObject = go.GetComponent<DynamicBatchObject>();
            batchObject._Material = material;
            m_BatchDict.Add(material, batchObject);
        }

        if (batchObject != null)
        {
            batchObject.AddNode(node);
        }
    }

    private void EvDestroyNode(DynamicBatchNode node, Material material)
    {
        // The batch object stays in the dictionary even after its last node leaves.
        if (m_BatchDict.ContainsKey(material))
        {
            DynamicBatchObject batchObject = m_BatchDict[material];
            batchObject.RemoveNode(node);
        }
    }
}
