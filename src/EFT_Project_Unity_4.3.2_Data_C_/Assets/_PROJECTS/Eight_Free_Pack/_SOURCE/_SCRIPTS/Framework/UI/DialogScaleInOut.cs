/*
 * Animates a dialog's show and hide by scaling its transform between zero and the scale it had at
 * Awake. A four-state machine drives this: setting Visible only changes the state, and Update
 * advances the scale once per frame while the state is SCALE_IN or SCALE_OUT. The _EvEndShowing or
 * _EvEndHiding event fires when the animation finishes. m_fTimer is shared by both directions, so
 * reversing halfway resumes from the current scale instead of restarting. SetVisible skips the
 * animation and its events entirely.
 */
using UnityEngine;

public class DialogScaleInOut : DialogInOut {

    #region INTERNALS
    protected enum EState
    {
        HIDE_SCALE,
        SCALE_IN,
        ACTIVE,
        SCALE_OUT,
    }
    #endregion

    protected float             m_fTimer;
    protected Transform         m_COTransform;

    /// <summary>
    /// Starting in ACTIVE means the dialog begins fully shown. m_fTimer starts at 0, though, so
    /// hiding it before any show ends on the next frame.
    /// </summary>
    protected EState            m_eState = EState.ACTIVE;

    public float                _FadeInOutTime = 0.5f;
    protected Vector3           m_vInitScale;

    #region MONO
    public override bool Visible
    {
        get
        {
            // SCALE_IN counts as visible, so a dialog that is still growing reports true.
            return ( m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN );
        }

        set
        {
            if ( value == true )
            {
                gameObject.SetActive( true );
                // The timer is left untouched, so a reversal mid-shrink grows back from the same
                // point. For example, with _FadeInOutTime 0.5 and the timer at 0.2, the dialog
                // resumes at scale 0.4 and takes 0.3 s to reach full size.
                if ( m_eState == EState.HIDE_SCALE || m_eState == EState.SCALE_OUT )
                {
                    m_eState = EState.SCALE_IN;
                }
            }
            else
            {
                // Hiding does not deactivate the GameObject. After SCALE_OUT ends, the object
                // stays active at zero scale in HIDE_SCALE.
                if ( m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN )
                {
                    m_eState = EState.SCALE_OUT;
                }
            }
        }
    }

    public override bool IsActive
    {
        get
        {
            return ( m_eState == EState.ACTIVE );
        }
    }

    //*************************************************************
    protected override void Awake()
    {
        // The transform and its initial scale are cached before base.Awake runs, so both are set
        // by the time anything after it uses SetScale.
        m_COTransform = transform;
        m_vInitScale = m_COTransform.localScale;

        base.Awake();
    }

    //*************************************************************
    private void Update() {
        switch ( m_eState ) {
            case EState.HIDE_SCALE:
                break;

            case EState.SCALE_IN:   UpdateScaleIn();    break;
            case EState.ACTIVE:
                break;

            case EState.SCALE_OUT:
                UpdateScaleOut();
                break;
        }
    }

    protected virtual void UpdateScaleOut()
    {
        // The timer counts down from its current value, and the scale is its fraction of
        // _FadeInOutTime. With a time of 0.5 and the timer at 0.25, the scale is 0.5.
        m_fTimer -= Time.deltaTime;

        if ( m_fTimer > 0.0f )
        {
            SetScale( m_fTimer / _FadeInOutTime );
        }
        else
        {
            // The timer and scale are clamped to exactly zero before the state changes, so the
            // next show starts from 0.
            m_fTimer = 0.0f;
            SetScale( 0.0f );

            m_eState = EState.HIDE_SCALE;

            if ( _EvEndHiding != null )
            {
                _EvEndHiding();
            }
        }
    }

    protected virtual void UpdateScaleIn()
    {
        m_fTimer += Time.deltaTime;

        if ( m_fTimer < _FadeInOutTime )
        {
            SetScale( m_fTimer / _FadeInOutTime );
        }
        else
        {
            // The timer is pinned to _FadeInOutTime, which is where a later hide starts counting
            // down from.
            m_fTimer = _FadeInOutTime;
            SetScale( 1.0f );

            m_eState = EState.ACTIVE;

            if ( _EvEndShowing != null )
            {
                _EvEndShowing();
            }
        }
    }

    protected virtual void SetScale( float fScale )
    {
        // Multiplies the scale cached in Awake, so 1.0 restores the original size and 0 collapses
        // the dialog to a point.
        m_COTransform.localScale = m_vInitScale * fScale;
    }


    /// <summary>
    /// Jumps straight to the end state with no animation and no end events. Unlike the Visible
    /// setter, hiding here also deactivates the GameObject.
    /// </summary>
    public override void SetVisible( bool bVisible )
    {
        if ( bVisible == true )
        {
            SetScale( 1.0f );
            m_eState    = EState.ACTIVE;
            gameObject.SetActive( true );
            m_fTimer    = _FadeInOutTime;

        }
        else
        {
            SetScale( 0.0f );
            m_eState    = EState.HIDE_SCALE;
            gameObject.SetActive( false );
            m_fTimer    = 0.0f;
        }
    }

    public void UpdateInitScale()
    {
        // Takes the current localScale as the new full scale, then reapplies the timer's fraction
        // of it. The m_COTransform check skips that step before Awake has run.
        m_vInitScale = transform.localScale;
        if ( m_COTransform )
        {
            SetScale( m_fTimer / _FadeInOutTime );
        }
    }
    #endregion
}
