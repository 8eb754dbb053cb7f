/*
 * Scrolls a set of item transforms vertically by touch drag or a held D-pad, and keeps a slider
 * thumb in step with the scroll position. The first item's top rest position is _ScrollHeight/2 -
 * _ItemExt.y/2, and the last item's bottom rest is its negative. MoveItems clamps to these limits
 * and then calls SliderData.UpdatePos. SetItems swaps in a new list, realigns it, and sizes the
 * slider before positioning it. The component stays disabled until D-pad input sets a nonzero
 * speed, so Update runs only while the gamepad is moving the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCOScrollerOpt : TDialogComponent
{
    //====================================
    // Atributos
    //====================================
    [System.Serializable]
    public class SliderData
    {
        public GameObject _SliderRoot;
        public Transform _Slider;
        public float _MaxPosY;
        public float _MaxScale = 10.02f;
        public DialogFadeInOut _Fade;

        /// <summary>
        /// Travel of the slider for the current list. Init sets it from _MaxPosY, and
        /// UpdateSliderStatus shrinks it.
        /// </summary>
        private float m_fCurrentMaxPosY;
        private Vector3 m_vInitPos;
        private bool m_bIsActive = true;
        public bool IsActive
        {
            get { return m_bIsActive;}
            set
            {
                // Acts only on a change. Deactivating hides the slider through the fade, or
                // through the root if there is no fade. Activating does not show it again, and
                // while inactive the Visible setter does nothing.
                if(m_bIsActive != value)
                {
                    m_bIsActive = value;
                    if(!value)
                    {
                        if(_Fade)
                            _Fade.SetVisible(value);
                        else if(_SliderRoot)
                            _SliderRoot.SetActive(value);

                    }
                }
            }
        }
        public bool Visible
        {
            get
            {
                // The fade's state takes precedence over the root's active flag; with neither
                // assigned, the slider counts as hidden.
                if(_Fade)
                    return _Fade.Visible;
                if(_SliderRoot)
                    return _SliderRoot.activeSelf;
                return false;
            }
            set
            {
                if(IsActive)
                {
                    if(_Fade)
                        _Fade.Visible = value;
                    else if(_SliderRoot)
                        _SliderRoot.SetActive(value);
                }
            }
        }

        public bool HasSlider
        {
            get { return _Slider != null; }
        }
        public void Init()
        {
            if(_Slider)
            {
                m_vInitPos = _Slider.localPosition;
                m_fCurrentMaxPosY = _MaxPosY;
            }
        }
        public void UpdatePos(Transform[] tItems, Vector2 vItemExt, float fScrollHeight)
        {
            if(IsActive && _Slider)
            {
                // fRange is the span that item centres can occupy, and fRealRange is how far the
                // list can scroll. With height 100, item height 10 and 20 items, these are 90 and
                // 100. At the top rest the last item is at -145, giving (145-45)/100 = 1, so the
                // slider stays at its initial position. Fully scrolled, the last item is at -45,
                // which gives 0 and offsets the slider by the whole m_fCurrentMaxPosY. If the list
                // fits, nothing moves.
                float fRange = fScrollHeight - vItemExt.y;
                float fRealRange = ((tItems.Length - 1) * vItemExt.y) - fRange;
                if(fRealRange > 0)
                {
                    float fNormalizedPos = (1.0f - Mathf.Clamp01((Mathf.Abs(tItems[tItems.Length - 1].localPosition.y) - (fRange / 2.0f)) / fRealRange))* m_fCurrentMaxPosY;
                    _Slider.localPosition = m_vInitPos - new Vector3(0, fNormalizedPos, 0);
                }
            }
        }

        public void UpdateSliderStatus(int nNumItems, int nNumVisibleItems)
        {
            // Shown only when there are more items than slots. The thumb grows and its travel
            // shrinks with the visible share. For example, 20 items and 10 slots give t = 0.5, a
            // scale of 1 + 0.5 × (10.02 - 1) = 5.51, and half of _MaxPosY as travel.
            Visible = nNumItems > nNumVisibleItems;
            if(Visible && _Slider)
            {
                float fLerpT = (nNumVisibleItems / (float)nNumItems);
                float m_fScale = Mathf.Lerp(1.0f, _MaxScale, fLerpT);
                m_fCurrentMaxPosY = Mathf.Lerp(_MaxPosY, 0.0f, fLerpT);
                _Slider.localScale = new Vector3(_Slider.localScale.x, m_fScale, _Slider.localScale.z);
            }
        }
    }


    public SliderData _Slider;

    /// <summary>
    /// Number of slots shown at once; used for slider sizing, SetItems alignment and ItemsVisible.
    /// </summary>
    public int       _NumVisibleSlots = 10;
    public Vector2  _ItemExt;
    public float    _GamePadScrollSpeed = 80.0f;
    public float    _ScrollHeight = 130.1f;
    public Transform[]  _Items;
    private bool m_bScrollEnabled = true;
    public bool ScrollEnabled
    {
        get { return m_bScrollEnabled; }
        set
        {
            // Scrolling can be turned on only when the items are taller than _ScrollHeight.
            // Turning it off also drops the held touch, so the current drag's later events are
            // ignored.
            if(value && ((_Items.Length * _ItemExt.y) > _ScrollHeight))
            {
                m_bScrollEnabled = true;
            }
            else
            {
                m_bScrollEnabled = false;
                m_nTouchID = -1;
            }
        }
    }

    public bool CanScrollMoveDown
    {
        get
        {
            if(_Items.Length > 0)
            {
                // True once the first item sits above its top rest, meaning the list has been
                // scrolled and can go back. For example, with height 100 and item height 10 the
                // rest is 45, so a first item at 60 gives true.
                if(_Items[0].localPosition.y > (_ScrollHeight / 2.0f - _ItemExt.y/2.0f))
                {
                    return true;
                }
            }
            return false;
        }
    }
    private float m_fGamePadScrollSpeed = 0.0f;
    private Transform m_COTransform;

    public Transform COTransform
    {
        get { return m_COTransform; }
    }
    private Vector3   m_vLastMousePos;

    public float GamePadScrollSpeed 
    { get { return m_fGamePadScrollSpeed; } 
      // Enabling the component only for a nonzero speed keeps Update from running while idle.
      set { m_fGamePadScrollSpeed = value; base.enabled = (value != 0.0f);} }

    public int NumItems { get { return _Items.Length; } }

    protected override void Awake()
    { 
        base.Awake();        
        m_COTransform = transform;
        m_bScrollEnabled = (_Items.Length * _ItemExt.y) > _ScrollHeight;    
        _Slider.Init();  
        // Starts disabled; D-pad presses enable it.
        base.enabled = false;
    }

    private void Update()
    {
        if (m_fGamePadScrollSpeed != 0.0f)
        {
            MoveItems(m_fGamePadScrollSpeed * Time.deltaTime);
        }
        else
        {
            // Once a D-pad release has zeroed the speed, the component turns itself off here on
            // the next frame.
            base.enabled = false;
        }        
    }    

    public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
    {
        RaycastHit hitInfo;
        if (IsActive && (m_nTouchID == -1) && _Collider.Raycast(coRay, out hitInfo, float.PositiveInfinity))
        {
            m_nTouchID = nID;
            m_vLastMousePos = vPos;
        }
        // Returns true while any touch holds the scroller, even one claimed earlier with another
        // ID.
        return (m_nTouchID != -1);
    }


    public override void EvBtn(TDialog.InputData cInputData)
    {
        if((m_nTouchID == cInputData.nID))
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
        // Does nothing for an empty list or while scrolling is disabled. With height 100 and item
        // height 10, the first item cannot go below 45 and the last cannot go above -45; a last
        // item at -50 given +20 gets +5. A clamped delta can flip sign and pull back a list that
        // lies past its limit.
        if (_Items.Length > 0 && ScrollEnabled)
        {
            if (fDelta >= 0.0f)
            {
                if ((_Items[_Items.Length - 1].localPosition.y + fDelta) >= -_ScrollHeight/2.0f + _ItemExt.y / 2.0f)
                    fDelta = -_Items[_Items.Length - 1].localPosition.y - _ScrollHeight / 2.0f + _ItemExt.y / 2.0f;
            }
            else if ((_Items[0].localPosition.y + fDelta) <= _ScrollHeight/2.0f - _ItemExt.y/2.0f)
                fDelta = -_Items[0].localPosition.y + _ScrollHeight / 2.0f - _ItemExt.y/2.0f;
            
            for (int i = 0; i < _Items.Length; ++i)
                _Items[i].localPosition += new Vector3( 0.0f, fDelta, 0.0f);

            _Slider.UpdatePos(_Items, _ItemExt, _ScrollHeight);
        }
    }

    public bool CanMoveUp(float fDelta)
    {
        // Only upward moves can be refused, and only when the last item would reach its bottom
        // rest; negative deltas always return true. Expects a non-empty list.
        if (fDelta >= 0.0f)
        {
            if ((_Items[_Items.Length - 1].localPosition.y + fDelta) >= -_ScrollHeight / 2.0f + _ItemExt.y / 2.0f)
            {
                return false;
            }
        }
        return true;
    }

    //!Metodo para deslizar los datos poniendo i la primera posiciòn del primer item a fDelta relativo con su posiciòn actual
    public void MoveItemsFix(float fDelta)
    {
        // Uses the same upper clamp as MoveItems, but the lower clamp is taken from the second
        // item, which may not drop below _ScrollHeight/2 - _ItemExt.y (40 for height 100 and item
        // height 10). Needs at least two items and ignores ScrollEnabled.
        if (fDelta >= 0.0f)
        {
            if ((_Items[_Items.Length - 1].localPosition.y + fDelta) >= -_ScrollHeight / 2.0f + _ItemExt.y / 2.0f)
                fDelta = -_Items[_Items.Length - 1].localPosition.y - _ScrollHeight / 2.0f + _ItemExt.y / 2.0f;
        }
        else if ((_Items[1].localPosition.y + fDelta) <= _ScrollHeight / 2.0f - _ItemExt.y)
            fDelta = -_Items[1].localPosition.y + _ScrollHeight / 2.0f - _ItemExt.y;

        for (int i = 0; i < _Items.Length; ++i)
            _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);

        _Slider.UpdatePos(_Items, _ItemExt, _ScrollHeight);
    }

    //!Metodo para deslizar los datos poniendo i la primera posiciòn del primer item a fDelta relativo con su posiciòn actual
    public void MoveItems(float fDelta, int nStartIndex, int nEndIndex)
    {
        // Shifts only the inclusive index range, with no clamping, then repositions the slider
        // from the whole list.
        for (int i = nStartIndex; i <= nEndIndex; ++i)
            _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);

        _Slider.UpdatePos(_Items, _ItemExt, _ScrollHeight);
    }
    
    public bool ItemsVisible(int nStartIndex, int nEndIndex, int nPlayerIndex, int nNumFriendsBeated )
    {
        float fVisibleY = 0;
        // A positive count makes every range visible. Otherwise the half-window is a whole number
        // of slots times the item height, plus 1. With 10 slots and item height 10 it is 51, or 41
        // when the player index lies in [nEndIndex, nStartIndex), because (10 - 1) / 2 is 4 in
        // integer division. The range counts as visible if either end item lies strictly inside
        // the window.
        if(nNumFriendsBeated <= 0)
        {
            if (nStartIndex > nPlayerIndex && nEndIndex <= nPlayerIndex)
            {
                fVisibleY = _ItemExt.y * ((_NumVisibleSlots - 1) / 2) + 1.0f;
            }
            else
            {
                fVisibleY = _ItemExt.y *(_NumVisibleSlots/2) + 1.0f;
            }
            return (_Items[nStartIndex].localPosition.y > -fVisibleY && _Items[nStartIndex].localPosition.y < fVisibleY) ||
                (_Items[nEndIndex].localPosition.y > -fVisibleY && _Items[nEndIndex].localPosition.y < fVisibleY);
        }

        return true;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(_ItemExt.x, _ItemExt.y, 1.0f));

        // The blue box is the scroll viewport: the collider's width by _ScrollHeight.
        Gizmos.color = Color.blue;
        if(_Collider)
            Gizmos.DrawWireCube(transform.position, new Vector3((_Collider as BoxCollider).size.x, _ScrollHeight, 1.0f));
    }

    public void SetItems(Transform[] tItems)
    {
        _Items = tItems;
        m_bScrollEnabled = (_Items.Length * _ItemExt.y) > _ScrollHeight;        
        if(tItems.Length > 0)
        {
            // Realigns the new list. A first item below its top rest is raised to it. In a short
            // list (no more items than slots), a first item above the rest is lowered to it. In a
            // longer list, a last item above the bottom rest is lowered to sit there. For example,
            // with height 100 and item height 10, a first item at 30 gets a delta of 15.
            float fDelta = 0.0f;
            if (_Items[0].localPosition.y < _ScrollHeight / 2.0f - _ItemExt.y / 2.0f)
                fDelta = -_Items[0].localPosition.y
                    + _ScrollHeight / 2.0f - _ItemExt.y / 2.0f;
            else if (tItems.Length <= _NumVisibleSlots)
            {
                if (_Items[0].localPosition.y > _ScrollHeight / 2.0f - _ItemExt.y / 2.0f)
                    fDelta = -_Items[0].localPosition.y
                    + _ScrollHeight / 2.0f - _ItemExt.y / 2.0f;
            }
            else if(tItems.Length > _NumVisibleSlots)
            {
                if (_Items[_Items.Length - 1].localPosition.y > -(_ScrollHeight/2.0f - _ItemExt.y/2.0f))
                    fDelta = -_Items[_Items.Length - 1].localPosition.y
                    - (_ScrollHeight / 2.0f - _ItemExt.y / 2.0f);
            }

            if (fDelta != 0.0f)
            {
                for (int i = 0; i < _Items.Length; ++i)
                    _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);

            }
        }

        // Slider sizing and positioning run only when a slider transform is assigned.
        if (_Slider.HasSlider)
        {
            UpdateSliderStatus();
        }
    }

    private void UpdateSliderStatus()
    {
        // The order matters, because UpdatePos uses the travel that UpdateSliderStatus has just
        // set.
        _Slider.UpdateSliderStatus(_Items.Length, _NumVisibleSlots);
        _Slider.UpdatePos(_Items, _ItemExt, _ScrollHeight);
    }

    //!Cambia el foco parar que el item nItemIndex se centre al final del scroll
    public void SetFocusOnItem(int nItemIndex)
    {
        // Acts only when the list is taller than the viewport. Aims the item's centre at
        // -_ItemExt.y/2, subject to the clamp in MoveItems; an item at 80 with item height 10 gets
        // a delta of -85.
        nItemIndex = Mathf.Clamp(nItemIndex, 0, _Items.Length - 1);
        if(nItemIndex < _Items.Length && (_Items.Length * _ItemExt.y) > _ScrollHeight)
        {
            MoveItems(-_Items[nItemIndex].localPosition.y - _ItemExt.y / 2.0f);
        }
    }

    public void SetFocusOnItemNoOffset(int nItemIndex)
    {
        nItemIndex = Mathf.Clamp(nItemIndex, 0, _Items.Length - 1);
        if (nItemIndex < _Items.Length && (_Items.Length * _ItemExt.y) > _ScrollHeight)
        {
            // Aims the item at y = 0, still subject to the clamp in MoveItems; an item at 80 gets
            // a delta of -80.
            MoveItems(-_Items[nItemIndex].localPosition.y);
        }
    }

    public float GetDeltaFocusItem(int nItemIndex)
    {
        if (nItemIndex < _Items.Length && (_Items.Length * _ItemExt.y) > _ScrollHeight)
        {
            // Returns the unclamped delta that SetFocusOnItemNoOffset would request, without
            // moving anything; returns 0 when the list fits.
            return -_Items[nItemIndex].localPosition.y;
        }

        return 0;
    }

    public void ResetScroll()
    {
        if (_Items.Length > 0)
        {
            // Puts the first item at its top rest with no clamp, even when scrolling is disabled,
            // and leaves the slider as it is.
            float fDelta = _ScrollHeight / 2.0f - _ItemExt.y / 2.0f - _Items[0].localPosition.y;
            for (int i = 0; i < _Items.Length; ++i)
                _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);
        }
    }

    //!Metodo para mover el primer item a el segundo
    public void MoveItem(int nItem1From, int nItemTo)
    {
        // Changes only the array order; positions stay where they are. The insert index refers to
        // the list after removal, so [A,B,C,D] moving 0 to 2 gives [B,C,A,D].
        List<Transform> lstItems = new List<Transform>(_Items);

        Transform tRem = lstItems[nItem1From];
        lstItems.RemoveAt(nItem1From);
        lstItems.Insert(nItemTo, tRem);

        _Items = lstItems.ToArray();
    }

    //!Metodo para intercambiar la posiciòn de dos items
    public void SwitchItems(int nItem1Index, int nItem2Index)
    {
        // Swaps the positions as well as the array slots, so screen order and array order stay in
        // step.
        Vector3 vPos1 = _Items[nItem1Index].localPosition;
        Vector3 vPos2 = _Items[nItem2Index].localPosition;
        _Items[nItem1Index].localPosition = vPos2;
        _Items[nItem2Index].localPosition = vPos1;

        List<Transform> lstItems = new List<Transform>(_Items);

        Transform tItem1 = lstItems[nItem1Index];
        Transform tItem2 = lstItems[nItem2Index];
        lstItems[nItem1Index] = tItem2;
        lstItems[nItem2Index] = tItem1;

        _Items = lstItems.ToArray();

    }

    #region Gamepad

    //! Notificaciòn para las entradas dadas por los botones del GamePad
    //! \param eButton - botòn que es presionado
    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonPressed(eButton, performAction);

        // D-pad up gives a negative speed, which moves the items down toward the top of the list;
        // down scrolls the other way. Left and right stop scrolling at once, without waiting for
        // Update.
        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            m_fGamePadScrollSpeed = -_GamePadScrollSpeed;
            base.enabled = true;
        }
        else if(eButton == GamePad.EGamePadButton.DPadDown)
        {
            m_fGamePadScrollSpeed = _GamePadScrollSpeed;
            base.enabled = true;
        }
        else if (eButton == GamePad.EGamePadButton.DPadLeft || eButton == GamePad.EGamePadButton.DPadRight)
        {
            m_fGamePadScrollSpeed = 0;
            base.enabled = false;
        }
            
    }

    //! Notificaciòn para las entradas dadas por los botones del GamePad
    //! \param eButton - botòn que es soltado
    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);
        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            // Releasing only zeroes the speed; Update disables the component on the next frame.
            m_fGamePadScrollSpeed = 0;
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        {
            m_fGamePadScrollSpeed = 0;
        }
    }

    public override void EvGamePadBtnDown(System.Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadBtnDown(performAction);
    }

    #endregion

    public void RemoveAllItems()
    {
        // After this, MoveItems does nothing and CanScrollMoveDown returns false; the slider is
        // left as it was.
        _Items = new Transform[0];
    }
}
