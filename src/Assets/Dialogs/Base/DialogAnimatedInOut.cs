/*
 * Drives a dialog's show and hide transitions by playing separate Animation clips, with a
 * four-state machine tracking progress. Setting Visible starts a clip only from a settled state
 * and only while nothing is playing. If _CreateEvents is set, Invoke schedules AnimEndShowing or
 * AnimEndHiding after the clip length. Those methods settle the state, raise the end events and,
 * on hiding, deactivate the object. GoToEndAnimation cancels the scheduled calls, snaps the clip
 * to its end and finishes at once, while SetVisible jumps to a state with no transition. Without
 * _CreateEvents, the state stays in MOVE_IN or MOVE_OUT until one of the end methods is called.
 */
using UnityEngine;

/// <summary>
/// Component to control In/Out animated dialog transitions with animation clips.
/// </summary>
public class DialogAnimatedInOut : DialogInOut {

    protected enum EState {
        HIDE,
        MOVE_IN,
        ACTIVE,
        MOVE_OUT,
    }

    public Animation _Animation;
    public AnimationClip _ClipShow;
    public AnimationClip _ClipHide;
    public bool _CreateEvents;

    public float _ClipShowSpeed = 1f;	    //to invert animation, set a negative speed
    public float _ClipHideSpeed = 1f;       //to invert animation, set a negative speed
    public float _FastForwardSpeed = 2f;

    //------------------------------------------
    protected EState    m_eState;
    protected Transform m_COTransform;

    //------------------------------------------
    public override bool Visible {
        get { return m_eState != EState.HIDE; }
        set { 
            // Requests made while any clip is playing are dropped rather than queued, so toggling
            // mid-transition has no effect.
            if (!_Animation.isPlaying) {
                if (value) {
                    gameObject.SetActive(true);

                    if (m_eState == EState.HIDE) {
                        m_eState = EState.MOVE_IN;
                        // A negative speed plays the clip backwards from its end, so the start
                        // point is 1 instead of 0.
                        if (_ClipShowSpeed >= 0f) {                                     //!invert to go backwards
                            _Animation[_ClipShow.name].normalizedTime = 0f;
                        }
                        else {
                            _Animation[_ClipShow.name].normalizedTime = 1f;
                        }
                        _Animation[_ClipShow.name].speed = _ClipShowSpeed; 
                        _Animation[_ClipShow.name].enabled = true;
                        _Animation.clip = _ClipShow;
                        _Animation.Play();
                        // Sample applies the starting frame immediately, so the dialog doesn't
                        // keep its previous pose for a frame.
                        _Animation.Sample();

                        if (_CreateEvents) Invoke("AnimEndShowing", _ClipShow.length);
                    }
                } else {
                    // Only an ACTIVE dialog can start hiding; a request in HIDE, MOVE_IN or
                    // MOVE_OUT is ignored.
                    if (m_eState == EState.ACTIVE) {
                        m_eState = EState.MOVE_OUT;

                        if (_ClipHideSpeed >= 0f) {
                            _Animation[_ClipHide.name].normalizedTime = 0f;
                        } else {
                            _Animation[_ClipHide.name].normalizedTime = 1f;
                        }
                        _Animation[_ClipHide.name].speed = _ClipHideSpeed;
                        _Animation.clip = _ClipHide;
                        _Animation.Play();
                        _Animation.Sample();

                        if (_CreateEvents) Invoke("AnimEndHiding", _ClipHide.length);
                    }
                }
            }
        }
    }
    //------------------------------------------
    public override bool IsActive {
        get { return m_eState == EState.ACTIVE; }
    }
    //------------------------------------------
    protected override void Awake() {
        m_COTransform = transform;
        base.Awake();
    }

    //------------------------------------------
    public override void SetVisible(bool bVisible) {
        if (bVisible) {
            m_eState = EState.ACTIVE;
            gameObject.SetActive(true);
            // Starting at 0.99 puts the show clip almost at its end, so playing it snaps the
            // dialog to its shown pose almost at once.
            _Animation[_ClipShow.name].normalizedTime = 0.99f;
            _Animation.clip = _ClipShow;
            _Animation.Play();
        } else {
            m_eState = EState.HIDE;
            gameObject.SetActive(false);
        }
    }
    //------------------------------------------
    public override void ResetComponent() {
        SetVisible(false);
    }
    //------------------------------------------

    public void AnimEndShowing() {
        _Animation.Stop(_ClipShow.name);
        // Restores the clip's configured speed, which undoes any speed-up FastForward applied.
        if (_Animation.clip == _ClipShow) {
            _Animation[_Animation.clip.name].speed = _ClipShowSpeed;
        } else {
            _Animation[_Animation.clip.name].speed = _ClipHideSpeed;
        }

        m_eState = EState.ACTIVE;
        if (_EvEndShowing != null) {
			_EvEndShowing();
        }
	}
	//------------------------------------------
    public void AnimEndHiding() {
        _Animation.Stop(_ClipHide.name);
        if (_Animation.clip == _ClipShow) {
            _Animation[_Animation.clip.name].speed = _ClipShowSpeed;
        } else {
            _Animation[_Animation.clip.name].speed = _ClipHideSpeed;
        }

        m_eState = EState.HIDE;
        if (_EvEndHiding != null) {
			_EvEndHiding();
        }
		// The object is deactivated only after the event, so handlers still run while it is
		// active.
		gameObject.SetActive(false);
	}
    //------------------------------------------
    public override void GoToEndAnimation() {
        CancelInvoke("AnimEndShowing");
        CancelInvoke("AnimEndHiding");
        if (_Animation.isPlaying) {
            if (_Animation[_Animation.clip.name].speed > 0f) {       //normal speed
                _Animation[_Animation.clip.name].normalizedTime = 1f; 
            } else {                                                //inverted speed
                _Animation[_Animation.clip.name].normalizedTime = 0;
            }
            _Animation.Sample();
        }

        // Any state other than MOVE_IN, including ACTIVE and HIDE, is finished as a hide.
        if (m_eState == EState.MOVE_IN) {
            AnimEndShowing();
        } else {
            AnimEndHiding();
        }
    }
    //------------------------------------------
    public override void FastForward() {
        if (_Animation.isPlaying) {
            // Keeps the sign of the current speed so inverted clips still run backwards; for
            // example, -1 with _FastForwardSpeed 2 becomes -2.
            _Animation[_Animation.clip.name].speed = Mathf.Sign(_Animation[_Animation.clip.name].speed) * _FastForwardSpeed;
        }
    }
}
