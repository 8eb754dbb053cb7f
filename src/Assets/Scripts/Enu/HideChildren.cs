/*
 * Context-menu commands hide or reveal this object's active descendants in the Hierarchy window,
 * leaving the object itself listed.
 */
using UnityEngine;

public class HideChildren : MonoBehaviour {

    bool m_Hide;

    [ContextMenu("Hide")]
    void Hide()
    {
        m_Hide = true;
        Transform[] list = this.GetComponentsInChildren<Transform>();
        // Index 0 is this object's own Transform, so starting at 1 skips it.
        for (int i = 1; i < list.Length; i++)
        {
            list[i].gameObject.hideFlags = HideFlags.HideInHierarchy;
        }
    }

    [ContextMenu("Show")]
    void Show()
    {
        m_Hide = false;
        Transform[] list = this.GetComponentsInChildren<Transform>();
        for (int i = 1; i < list.Length; i++)
        {
            list[i].gameObject.hideFlags = HideFlags.None;
        }
    }
}
