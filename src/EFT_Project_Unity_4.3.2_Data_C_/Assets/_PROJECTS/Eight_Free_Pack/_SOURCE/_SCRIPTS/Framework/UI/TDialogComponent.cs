/*
 * A dialog control that is hit-tested by raycasting against its collider and calls a
 * caller-supplied performAction at the moment _ReactionType picks: press, release or click. A
 * press stores its touch ID, and only that touch can later release or click the control. For the
 * gamepad, the D-pad moves the focus through the candidate lists in _PadData by raising
 * EvSelectNextComponent, and Enter performs the action. Activity and visibility defer to an
 * optional DialogInOut on the same object, whose end-of-showing callback comes back out as
 * EvComponentEndShowing with the object's name.
 */
using UnityEngine;
using System;

public class TDialogComponent : MonoBehaviour
{
    public enum EReactionType
    {
        OnClick = 0,
        OnTouchDown,
        OnTouchUp,
    }

    // The components that the gamepad focus moves to, in order of preference:
    // the first one that is active and enabled takes the focus.
    [Serializable]
    public class GamePadData
    {
        public TDialogComponent[] _OnPressedUp = new TDialogComponent[0];
        public TDialogComponent[] _OnPressedDown = new TDialogComponent[0];
        public TDialogComponent[] _OnPressedLeft = new TDialogComponent[0];
        public TDialogComponent[] _OnPressedRight = new TDialogComponent[0];
        public TDialogComponent[] _OnActionPerform = new TDialogComponent[0];
    }

    public Collider _Collider;
    public EReactionType _ReactionType = EReactionType.OnClick;
    public bool _LockInput = false;
    public GamePadData _PadData = new GamePadData();

    public event Action<TDialogComponent> EvSelectNextComponent;
    public event Action<string> EvComponentEndShowing;

    /// <summary>
    /// -1 means no touch owns the control; gamepad actions also use -1 as their ID.
    /// </summary>
    protected int m_nTouchID = -1;

    private bool m_bEnabled = true;
    private bool m_bIsSelected = false;
    private DialogInOut m_coDialogInOut = null;

    public virtual bool Enabled
    {
        get
        {
            return m_bEnabled;
        }
        set
        {
            m_bEnabled = value;
        }
    }

    public virtual bool IsActive
    {
        get
        {
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }

            // With a DialogInOut the control also counts as inactive while that component says so.
            return m_coDialogInOut == null || m_coDialogInOut.IsActive;
        }
    }

    public virtual bool IsSelected
    {
        get
        {
            return m_bIsSelected;
        }
        set
        {
            m_bIsSelected = value;
        }
    }

    public virtual bool Visible
    {
        get
        {
            if (m_coDialogInOut != null)
            {
                return m_coDialogInOut.Visible;
            }

            // activeSelf, not activeInHierarchy: a control under a hidden parent still reports
            // itself visible.
            return gameObject.activeSelf;
        }
        set
        {
            if (m_coDialogInOut != null)
            {
                if (value)
                {
                    // The object is switched on before DialogInOut gets the value; on hide its
                    // active state is left as it is here.
                    gameObject.SetActive(true);
                }

                m_coDialogInOut.Visible = value;
            }
            else
            {
                gameObject.SetActive(value);

                if (value)
                {
                    // Without a DialogInOut there is no showing animation, so the end of showing
                    // is reported at once.
                    EvEndShowing();
                }
            }
        }
    }

    protected virtual void Awake()
    {
        if (_Collider == null)
        {
            // With no collider set in the scene, the object's own collider is used.
            _Collider = collider;
        }

        m_coDialogInOut = GetComponent<DialogInOut>();

        if (m_coDialogInOut != null)
        {
            m_coDialogInOut._EvEndShowing += EvEndShowing;
        }
    }

    protected virtual void OnDisable()
    {
        // A control that goes away forgets the touch that pressed it.
        m_nTouchID = -1;
    }

    // Shows or hides the control at once, without its in/out animation.
    public virtual void SetVisible(bool bVisible)
    {
        if (m_coDialogInOut != null)
        {
            if (bVisible)
            {
                gameObject.SetActive(true);
            }

            m_coDialogInOut.SetVisible(bVisible);
        }
        else
        {
            gameObject.SetActive(bVisible);
        }
    }

    #region TOUCH / MOUSE
    // A press: hit-tested with the dialog's ray against the control's collider.
    public virtual bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        if (!IsActive || !Enabled || !HitTest(coRay))
        {
            return false;
        }

        // Stored so that EvBtnUp and EvBtnClick accept only this same touch.
        m_nTouchID = nID;

        if (_ReactionType == EReactionType.OnTouchDown && performAction != null)
        {
            performAction(this, nID, coCamera);
        }

        return true;
    }

    // Called every frame while the touch is held.
    public virtual void EvBtn(TDialog.InputData cInputData)
    {
    }

    public virtual bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        // Once the control owns the touch, the release returns true even off the control; only the
        // action then needs a hit.
        if (m_nTouchID != nID)
        {
            return false;
        }

        // Cleared before the action, so the action sees the control free.
        m_nTouchID = -1;

        if (_ReactionType == EReactionType.OnTouchUp && performAction != null && IsActive && Enabled && HitTest(coRay))
        {
            performAction(this, nID, coCamera);
        }

        return true;
    }

    // The dialog asks for clicks before it passes the release: a click is the release of the touch
    // that pressed this control, over this control.
    public virtual bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        // The click is hit-tested again at the release position, turned into a ray by the given
        // camera.
        if (m_nTouchID != nID || !IsActive || !Enabled || !HitTest(coCamera.ScreenPointToRay(vPos)))
        {
            return false;
        }

        if (_ReactionType == EReactionType.OnClick && performAction != null)
        {
            performAction(this, nID, coCamera);
        }

        return true;
    }

    private bool HitTest(Ray coRay)
    {
        RaycastHit coHit;
        // A control with no collider never counts as hit.
        return _Collider != null && _Collider.Raycast(coRay, out coHit, Mathf.Infinity);
    }
    #endregion

    #region GAMEPAD
    // The selected control "pressed" with the gamepad.
    public virtual void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
    {
        if (IsActive && Enabled && performAction != null)
        {
            // Gamepad actions pass touch ID -1 and no camera, so actions must handle a null
            // camera.
            performAction(this, -1, null);
        }
    }

    public virtual void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        switch (eButton)
        {
            case GamePad.EGamePadButton.DPadUp:
                SetNextComponent(_PadData._OnPressedUp);
                break;

            case GamePad.EGamePadButton.DPadDown:
                SetNextComponent(_PadData._OnPressedDown);
                break;

            case GamePad.EGamePadButton.DPadLeft:
                SetNextComponent(_PadData._OnPressedLeft);
                break;

            case GamePad.EGamePadButton.DPadRight:
                SetNextComponent(_PadData._OnPressedRight);
                break;

            case GamePad.EGamePadButton.ButtonEnter:
                EvGamePadBtnDown(performAction);
                break;
        }
    }

    public virtual void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
    }

    // Passes the gamepad focus to the first of the candidates that can take it.
    public void SetNextComponent(TDialogComponent[] vComponents)
    {
        // Example: candidates [null, A, B] with A hidden gives the focus to B; if none qualify the
        // focus stays.
        for (int a = 0; a < vComponents.Length; ++a)
        {
            TDialogComponent coComponent = vComponents[a];

            if (coComponent != null && coComponent != this && coComponent.IsActive && coComponent.Enabled)
            {
                if (EvSelectNextComponent != null)
                {
                    EvSelectNextComponent(coComponent);
                }

                // The search stops at the first candidate even when nothing listens to the event.
                return;
            }
        }
    }

    public virtual void PlaySwitchGamePadFocus()
    {
        PlayDefaultSfx(DialogManager.IsSingletonCreated ? DialogManager.singleton._DefaultSfxOnSwitchGamePadFocus : null);
    }

    // Plays one of the dialog manager's default sounds (null: none) on its audio source.
    protected void PlayDefaultSfx(AudioClip coClip)
    {
        if (coClip == null)
        {
            return;
        }

        // The callers in this class pass null when no DialogManager exists, so a clip here means
        // the singleton can be read.
        AudioSource coSource = DialogManager.singleton._DefaultAudioSource;

        if (coSource != null)
        {
            // The volume is set from the settings before each sound, so a changed setting applies
            // at once.
            coSource.volume = GameSettings.SfxVolume;
            coSource.PlayOneShot(coClip);
        }
    }
    #endregion

    private void EvEndShowing()
    {
        if (EvComponentEndShowing != null)
        {
            EvComponentEndShowing(name);
        }
    }
}
