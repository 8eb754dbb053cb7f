/*
 * Base panel for a row of power-up slots, where each slot switches between an active and an
 * inactive material. Awake calls RegisterEvents and OnDestroy calls UnrgisterEvents. In Start, the
 * panel fills the slots from NumActiveSlots if IsEquipped is true, and otherwise hides its root.
 * Here the virtual members do nothing or return 0 or false, so subclasses supply the real count,
 * equipped state and event wiring.
 */
using UnityEngine;

public class GamePanelPowerUpInfo : MonoBehaviour
{
    #region Subclasses
    [System.Serializable]
    public class Slot
    {
        public GameObject _Root;
        public Renderer _Renderer;

        /// <summary>
        /// Remembers the last state passed to SetActive; it is separate from Visible.
        /// </summary>
        bool m_bActive = false;

        public bool Active
        {
            get
            {
                return m_bActive;
            }
        }


        /// <summary>
        /// Only the flag and the material change here; whether the slot shows is set through
        /// Visible.
        /// </summary>
        public void SetActive(bool bActive, Material coMaterialNotActive, Material coMaterialActive)
        {
            m_bActive = bActive;

            if (bActive)
            {
                _Renderer.material = coMaterialActive;
            }
            else
            {
                _Renderer.material = coMaterialNotActive;
            }
        }

        public bool Visible
        {
            get
            {
                return _Root.activeSelf;
            }

            set
            {
                _Root.SetActive(value);
            }
        }
    }
    #endregion


    #region Members
    public GameObject _Root;

    public Material _MaterialSlotActive;
    public Material _MaterialSlotNotActive;

    public Slot[] _Slots;
    #endregion


    #region Properties
    /// <summary>
    /// Uses activeSelf, so the value ignores whether parents are active.
    /// </summary>
    public bool Visible
    {
        get
        {
            return _Root.activeSelf;
        }

        set
        {
            _Root.SetActive(value);
        }
    }

    public virtual int NumActiveSlots
    {
        get
        {
            return 0;
        }
    }

    public virtual bool IsEquipped
    {
        get
        {
           return false;
        }
    }
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        RegisterEvents();
    }

    void Start()
    {
        // With the base defaults IsEquipped is false, so the panel hides itself.
        if (IsEquipped)
        {
            UpdateSlots(NumActiveSlots);
        }
        else
        {
            Visible = false;
        }
    }

    void OnDestroy()
    {
        UnrgisterEvents();
    }
    #endregion


    #region Virtual
    public virtual void RegisterEvents()
    {

    }

    public virtual void UnrgisterEvents()
    {

    }
    #endregion

    #region Protected
    protected virtual void UpdateSlots(int nNumActiveShields)
    {

    }
    #endregion

    #region Events
    protected void EvBtnStartGamePressed()
    {

    }
    #endregion
}
