/*
 * Four-state fader that blends the colour of its renderers and text from _ColorFrom to _ColorTo
 * along the _Anim curve. The Visible setter only requests a transition; Update then moves the
 * timer in unscaled time and fires _EvEndShowing or _EvEndHiding at the end. Both directions share
 * one timer, so reversing mid-fade continues from the current progress. SetVisible jumps straight
 * to an end state.
 */
using UnityEngine;

public class DialogFadeColorInOut : DialogInOut
{
	protected enum EState
	{
        HIDE = 0,
        MOVE_IN,
		ACTIVE,
        MOVE_OUT,
	}

    public Renderer[]		_Renderers;
    public TextMesh			_Text;
    public AnimationCurve	_Anim;
    public float			_MoveTime		= 0.5f;
    public Color			_ColorFrom		= Color.white;
    public Color			_ColorTo		= Color.white;

    protected EState		m_eState		= EState.HIDE;
    /// <summary>
    /// Progress in seconds, from 0 to _MoveTime, used by both fade directions.
    /// </summary>
    protected float			m_fTimer		= 0.0f;

    //==========================================================================================
    public override bool Visible {
        // A fade-out still counts as visible; only HIDE does not.
        get { return !(m_eState == EState.HIDE); }
	    set {
            if(value) {
                // Reversal keeps the timer: hidden 0.3 s into a 0.5 s fade-in, it fades out over
                // 0.3 s.
                if(m_eState == EState.HIDE || m_eState == EState.MOVE_OUT) {
                    m_eState = EState.MOVE_IN;
                }
            } else {
                if(m_eState == EState.ACTIVE || m_eState == EState.MOVE_IN) {
                    m_eState = EState.MOVE_OUT;
                }
            }
	    }
    }

    //==========================================================================================
    public override bool IsActive {
        get { return m_eState == EState.ACTIVE; }
    }

    //==========================================================================================
    public float FadeTime {
        // Keeps the same fraction of progress: timer 0.25 of 0.5, with a new time of 1.0, becomes
        // 0.5.
        set { m_fTimer = (m_fTimer / _MoveTime) * value; _MoveTime = value; }
    }

    //==========================================================================================
    protected override void Awake() {
        base.Awake();
    }

    //==========================================================================================
	void Update () {
		switch(m_eState) {
            case EState.HIDE:	
                break;
            case EState.MOVE_IN:	
                UpdateMoveIn();
                break;
            case EState.ACTIVE:	
                break;
            case EState.MOVE_OUT:	
                UpdateMoveOut();
                break;
		}
	}

    //==========================================================================================
    void UpdateMoveOut() {
        // Unscaled time keeps fades running while Time.timeScale is 0.
        m_fTimer -= Time.unscaledDeltaTime;
		if(m_fTimer > 0.0f) {
			SetColor(m_fTimer / _MoveTime);
		} else {
			m_fTimer = 0.0f;
			SetColor(0f);
            m_eState = EState.HIDE;
			if(_EvEndHiding != null)
				_EvEndHiding();
		}
    }
    
    //==========================================================================================
    void UpdateMoveIn() {
        m_fTimer += Time.unscaledDeltaTime;
		if(m_fTimer < _MoveTime) {
			SetColor(m_fTimer / _MoveTime);
		} else {
			m_fTimer = _MoveTime;
            SetColor(1);
			m_eState = EState.ACTIVE;
			if(_EvEndShowing != null)
				_EvEndShowing();
		}
    }

    //==========================================================================================
    protected virtual void SetColor(float fColorPercent) {
        if(_Renderers.Length > 0) {
            for(int i = 0; i < _Renderers.Length; i++) {
                // Reading .material gives each renderer its own material instance. The curve
                // reshapes the fraction, so 0 and 1 show exactly _ColorFrom and _ColorTo only if
                // the curve is 0 and 1 there.
                _Renderers[i].material.color = Color.Lerp(_ColorFrom, _ColorTo, _Anim.Evaluate(fColorPercent));
            }
        }
        if(_Text != null) {
            _Text.color = Color.Lerp(_ColorFrom, _ColorTo, _Anim.Evaluate(fColorPercent));
        }
    }
    
    //==========================================================================================
    public override void SetVisible(bool bVisible) {
        // Jumps without firing the end events; the timer is set to match, so a later fade starts
        // from this end.
        if(bVisible) {
            SetColor(1f);
            m_eState = EState.ACTIVE;
            m_fTimer = _MoveTime;
        } else {
            SetColor(0f);      
            m_eState = EState.HIDE;
            m_fTimer = 0f;
        }
    }
    
    //==========================================================================================
    public override void ResetComponent() {
        SetVisible(false);
    }

    /// <summary>
    /// New colours show only at the next SetColor call.
    /// </summary>
    public void SetFromTo(Color vFrom, Color vTo) { _ColorFrom = vFrom; _ColorTo = vTo; }
}
