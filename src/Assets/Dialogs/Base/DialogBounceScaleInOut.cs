/*
 * Shows and hides a dialog by scaling its transform relative to its initial scale, with a bounce
 * curve on the way in and a linear ramp on the way out. Setting Visible switches the state, and
 * the update methods move the shared timer, fire the end events and deactivate the object once it
 * is hidden.
 */
using UnityEngine;

public class DialogBounceScaleInOut : DialogScaleInOut {
    
    public AnimationCurve _BounceAnim;

	//------------------------------------------
	public override bool Visible {
		get { return m_eState != EState.HIDE_SCALE; }
		set {
			if (value) {
				gameObject.SetActive(true);
				
				if (m_eState == EState.HIDE_SCALE || m_eState == EState.SCALE_OUT) {
					m_eState = EState.SCALE_IN;
				}
			}
			else {
				if (m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN) {
                    // if we were scaling in, invert the bounce curve and invert the timer
                    if(m_eState == EState.SCALE_IN)
                    {
                        // Scale-out shows timer / time linearly, so storing curve(t) * time starts
                        // it at the current bounced size: a curve value of 1.1 with a time of 0.4
                        // gives a timer of 0.44 and a scale of 1.1.
                        m_fTimer = _BounceAnim.Evaluate(m_fTimer / _FadeInOutTime) * _FadeInOutTime;
                    }

					m_eState = EState.SCALE_OUT;
				}
			}
		}
	}

    //------------------------------------------
    protected override void UpdateScaleOut() {
        // Unscaled time keeps the animation running while Time.timeScale is 0.
        m_fTimer -= Time.unscaledDeltaTime;
        if (m_fTimer > 0f) {
            SetScale(m_fTimer / _FadeInOutTime);
        } else {
            m_fTimer = 0f;
            SetScale(0f);
            m_eState = EState.HIDE_SCALE;
            if (_EvEndHiding != null) {
				_EvEndHiding();
            }
            gameObject.SetActive(false);
        }
    }

    //------------------------------------------
    protected override void UpdateScaleIn() {
        m_fTimer += Time.unscaledDeltaTime;        
        
        if (m_fTimer < _FadeInOutTime) {
            SetScale(_BounceAnim.Evaluate(m_fTimer / _FadeInOutTime));
        } else {
            // Clamping lets a later hide count down from exactly full size.
            m_fTimer = _FadeInOutTime;
            SetScale(1f);
            m_eState = EState.ACTIVE;
            if (_EvEndShowing != null) {
                _EvEndShowing();
            }
        }
    }

    //------------------------------------------
    protected override void SetScale(float fScale) {
        // A factor of 1 restores the initial scale and 0 collapses it.
        m_COTransform.localScale = m_vInitScale * fScale;
    }
}
