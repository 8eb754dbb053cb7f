/*
 * Scrolls a fixed list of item transforms vertically by dragging and keeps the first and last item
 * within the box collider's height. A press that hits the collider claims the scroller for that
 * touch ID. Each later event from the same touch moves the items by the pointer's world-space y
 * change, and the release frees the scroller again; m_nTouchID of -1 means no touch is held.
 */
using UnityEngine;

public class DialogCOScroller : TDialogComponent
{
    //====================================
    // Atributos
    //====================================
    public Vector2  _ItemExt;
    public Transform[]  _Items;
    private Vector3 m_vLastMousePos;

    private BoxCollider m_COBoxCollider;

    //====================================
    // Metodos
    //====================================
    protected override void Awake()
    {
        base.Awake();
        
        m_COBoxCollider = _Collider as BoxCollider;
        // Dragging is possible only when the items together are taller than half the collider. For
        // example, 5 items of height 2 give 10, which enables a collider of height 16 (10 > 8) but
        // not one of 24.
        m_COBoxCollider.enabled = (_Items.Length * _ItemExt.y) > (m_COBoxCollider.size.y / 2.0f);
    }

    public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
    {
        RaycastHit hitInfo;
        if (IsActive && (m_nTouchID == -1) && _Collider.Raycast(coRay, out hitInfo, float.PositiveInfinity))
        {
            m_nTouchID = nID;
            m_vLastMousePos = vPos;
        }
        // Returns true while any touch holds the scroller, including one claimed earlier with
        // another ID.
        return (m_nTouchID != -1);
    }

    public override void EvBtn(TDialog.InputData cInputData)
    {
        if ((m_nTouchID == cInputData.nID))
        {
            Vector3 vDirWorld = cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint(m_vLastMousePos);
            m_vLastMousePos = cInputData.vPos;
            MoveItems(vDirWorld.y);
        }
    }

    public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
    {
        if (m_nTouchID == nID)
        {
            m_nTouchID = -1;
            return true;
        }
        return false;
    }
    //!Metodo para deslizar los datos poniendo i la primera posiciòn del primer item a fDelta relativo con su posiciòn actual
    public void MoveItems(float fDelta)
    {
        // Positive deltas move the items up and are limited by the last item; negative deltas are
        // limited by _Items[0], which is treated as the top. With collider height 10 and item
        // height 2, the last item stops at -3, so from -4 a delta of 3 is cut to 1. If an item
        // already lies past its limit, the clamped delta pulls the list back. Expects a non-empty
        // array.
        if (fDelta >= 0.0f)
        {
            if ((_Items[_Items.Length - 1].localPosition.y + fDelta) >= ((-m_COBoxCollider.size.y / 2.0f) + _ItemExt.y))
                fDelta = -_Items[_Items.Length - 1].localPosition.y - (m_COBoxCollider.size.y / 2.0f) + _ItemExt.y;
        }
        else if ((_Items[0].localPosition.y + fDelta) <= (m_COBoxCollider.size.y / 2.0f) - _ItemExt.y)
            fDelta = -_Items[0].localPosition.y + (m_COBoxCollider.size.y / 2.0f) - _ItemExt.y;
        
        for (int i = 0; i < _Items.Length; ++i)
            _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(_ItemExt.x, _ItemExt.y, 1.0f));
    }
}
