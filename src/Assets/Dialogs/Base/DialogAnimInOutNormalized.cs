using UnityEngine;
using System.Collections;

/// <summary>
/// Component to control In/Out dialog transitions with animationComponent.normalizedTime
/// </summary>
public class DialogAnimInOutNormalized : DialogInOut {

    public Animation _Animation;
    public float _SpeedFactor = 1f;

    protected enum EState {
        HIDE_GLOW,
        FADE_IN_GLOW,
        ACTIVE_GLOW,
        FADE_OUT_GLOW,
    }

    protected EState m_eState;
    private string m_strClipName = string.Empty;
    private float m_fTimer;
    private float m_fAnimationLength;

    //------------------------------------------
    public override bool Visible {
        get { return m_eState != EState.HIDE_GLOW; }
        set {
            if (value) {
                gameObject.SetActive(true);
                if (m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW) {
                    _Animation.Play();
                    m_eState = EState.FADE_IN_GLOW;
                }
            } else {
                if (m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW) {
                    _Animation.Play();
                    m_eState = EState.FADE_OUT_GLOW;
                }
            }
        }
    }
    //------------------------------------------
    public override bool IsActive {
        get { return m_eState == EState.ACTIVE_GLOW; }
    }
    //------------------------------------------
    protected override void Awake() {
        m_fAnimationLength = _Animation.clip.length;
        m_strClipName = _Animation.clip.name;
        _Animation[m_strClipName].normalizedSpeed = 0f;

        base.Awake();
    }
    //------------------------------------------
    void Update () {
        switch (m_eState) {
            case EState.HIDE_GLOW:
                break;
            case EState.FADE_IN_GLOW:
                UpdateFadeInGlow();
                break;
            case EState.ACTIVE_GLOW:
                UpdateActive();
                break;
            case EState.FADE_OUT_GLOW:
                UpdateFadeOutGlow();
                break;
        }
    }
    //------------------------------------------
    private void UpdateFadeOutGlow() {
        m_fTimer -= Time.unscaledDeltaTime * _SpeedFactor;
        if (m_fTimer > 0f) {
            SetAnimationTime(m_fTimer / m_fAnimationLength);
        } else {
            if (_EvPreEndHiding != null) {
				_EvPreEndHiding();
            }
            m_fTimer = 0f;
            SetAnimationTime(0f);
            _Animation.Sample();
            _Animation.Stop();
            m_eState = EState.HIDE_GLOW;
			StartCoroutine(FadeOutGlowFinished());
        }
    }
    //------------------------------------------
    private IEnumerator FadeOutGlowFinished() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
        if (_EvEndHiding != null) {
            _EvEndHiding();
        }
		
	}
    //------------------------------------------
    private void UpdateFadeInGlow() {
        m_fTimer += Time.unscaledDeltaTime * _SpeedFactor;
        if (m_fTimer < m_fAnimationLength) {
            SetAnimationTime(m_fTimer / m_fAnimationLength);
        } else {
            m_fTimer = m_fAnimationLength;
            SetAnimationTime(1f);
            _Animation.Sample();
            _Animation.Stop();
            m_eState = EState.ACTIVE_GLOW;
            if (_EvEndShowing != null) {
                _EvEndShowing();
            }
        }
    }
    //------------------------------------------
    protected virtual void UpdateActive() { }
    //------------------------------------------
    private void SetAnimationTime(float fNormalizedTime) {
        _Animation[m_strClipName].normalizedTime = fNormalizedTime;
    }
    //------------------------------------------
    public override void SetVisible(bool bVisible) {
        if (bVisible) {
            SetAnimationTime(1f);
            m_eState = EState.ACTIVE_GLOW;
            gameObject.SetActive(true);
            m_fTimer = m_fAnimationLength;
        } else {
            SetAnimationTime(0f);
            m_eState = EState.HIDE_GLOW;
            gameObject.SetActive(false);
            m_fTimer = 0f;
        }
    }
    //------------------------------------------
    public override void ResetComponent() {
        SetVisible(false);
    }
    //------------------------------------------
#if UNITY_EDITOR
    [ContextMenu("Find Animation")]
    public void FindRenderers() {
        _Animation = gameObject.GetComponentInChildren<Animation>();
    }
#endif
}
