/*
 * Plays the speed stat of the stage summary with the same mechanism as its sibling stat: fade in,
 * move in, count a mm:ss readout up to the rounded value of the stage's accuracy time, then show a
 * bonus panel and fire completion. Its bonus is the per-second speed bonus multiplied by that same
 * rounded time. Handlers subscribed in Init chain each step to the next, so Init must run before
 * StartAnim.
 */
using UnityEngine;

public class StageSummaryStatAnimSpeed : StageSummaryStatAnim
{
	public DialogFadeInOut		_FadeIn;
	public DialogMoveFromTo		_MoveIn;
	public TextMesh				_TextPercent;
	public float				_CountingTimeperSecond = 0.1f;
	public float				_CountingTimeTotal = 0.5f;
	public DialogFadeMoveInOut	_FadePerfect;
	public TextMesh				_TextPerfectExtraPoints;

	// State-machine variables and enum
	private EState			m_eState;
	public enum EState
	{
		WAITING_TO_START,
		UPDATING_PROGRESS,
		SHOWING_PERFECT,
		COMPLETED
	}

	private float	m_fTimer;
	private float	m_fCountingTime = 0.5f;
	private int		m_nAccuracySeconds;

	// Visible (overriden) --------------------------------------
	public override bool Visible
	{
		get
		{
			return _FadeIn != null ? _FadeIn.Visible : gameObject.activeSelf;
		}
		set
		{
			if (_FadeIn != null) _FadeIn.Visible = value;
			else
			{
				gameObject.SetActive(value);
				// Without a fade component, the move-in starts at once, because no fade-in end
				// event can trigger it.
				EvEndFadeIn();
			}
		}
	}

	// Init (overriden) -----------------------------------------
	public override void Init ()
	{
		base.Init();

		m_nAccuracySeconds = Mathf.RoundToInt(Stage.singleton._Stats_AccuracyTime);
		// The time is rounded to whole seconds, so for example 0.4 gives 0 and the stat is marked
		// inactive; 2.6 gives 3 and the stat is active.
		if (m_bIsActive = m_nAccuracySeconds > 0)
		{
			// For 3 seconds, the points are 3 times the global speed bonus, and the bonus panel
			// text shows them with a leading "+".
			m_nExtraPoints = GlobalGameData.singleton._BonusPointsForSpeed * m_nAccuracySeconds;
			_TextPercent.text = "00:00";
			_TextPerfectExtraPoints.text = "+" + m_nExtraPoints;
			
			// If the rounded time is 0, counting time stays at 0.5, although the stat is then
			// inactive.
			m_fCountingTime = Mathf.Clamp (m_nAccuracySeconds * _CountingTimeperSecond, 0.0f, _CountingTimeTotal);
		}

		_MoveIn.SetVisible(false);
		_MoveIn._EvEndShowing += EvEndMoveIn;
		_FadePerfect._EvEndShowing += EvEndShowingPerfect;
		if (_FadeIn != null) _FadeIn._EvEndShowing += EvEndFadeIn;
		
		SetVisible(false);
	}

	// StartAnim (overriden) -------------------------------------
	public override void StartAnim (System.Action eventCompleted)
	{
		base.StartAnim(eventCompleted);
		Visible = true;
	}
	// StartAnim (overriden) -------------------------------------
	public override void StartAnim (System.Action eventCompleted, Vector3 vInitPos)
	{
		base.StartAnim (eventCompleted, vInitPos);
		Visible = true;
	}

	// Update -------------------------------------------------
	void Update ()
	{
		switch (m_eState)
		{
			// Each state but UPDATING_PROGRESS switches the component off, so frames cost nothing
			// while waiting for panel events.
			case EState.WAITING_TO_START:
				enabled = false;
				break;
				
			case EState.UPDATING_PROGRESS:
				UpdateProgress();
				break;
				
			case EState.SHOWING_PERFECT:
				enabled = false;
				break;
				
			case EState.COMPLETED:
				enabled = false;
				break;
				
			default:
				enabled = false;
				break;
		}
	}
	
	void UpdateProgress ()
	{
		m_fTimer += Time.deltaTime;
		if (m_fTimer < m_fCountingTime)
		{
			// Progress is proportional and floored: at 0.1 of 0.3 s with 3 seconds, floor(1.0)
			// shows "00:01".
			_TextPercent.text = FormatTime(Mathf.FloorToInt(m_fTimer / m_fCountingTime * m_nAccuracySeconds));
		}
		else
		{
			// Clamping the timer keeps a later fast-forward or re-read consistent with the final
			// value.
			m_fTimer = m_fCountingTime;
			_TextPercent.audio.Stop();
			_TextPercent.text = FormatTime(m_nAccuracySeconds);
			_FadePerfect.Visible = true;
			_TextPerfectExtraPoints.audio.Play();
			m_eState = EState.SHOWING_PERFECT;
		}
	}

	void EvEndShowingPerfect ()
	{
		m_eState = EState.COMPLETED;
		FireEventAnimCompleted();
	}

	// SetVisible -------------------------------------------------
	public override void SetVisible (bool bVisible)
	{
		if (_FadeIn != null) _FadeIn.SetVisible(bVisible);
		else gameObject.SetActive(bVisible);
	}
	
	// EvEndFadeIn -------------------------------------------------
	void EvEndFadeIn ()
	{
		_MoveIn.Visible = true;
	}

	// EvEndMoveIn -------------------------------------------------
	void EvEndMoveIn ()
	{
		// Re-enabling is required, since Update had disabled the component while it waited.
		m_eState = EState.UPDATING_PROGRESS;
		enabled = true;
		_TextPercent.audio.Play();
	}

	// FormatTime -------------------------------------------------
	string FormatTime (int nSeconds)
	{
		int nMinutes = nSeconds / 60;
		int nSeconds2 = nSeconds - (nMinutes * 60);
		return nMinutes.ToString("D2") + ":" + nSeconds2.ToString("D2");
	}

	// FastForwardAnim (overridden) ------------------------------------------
	public override void FastForwardAnim (System.Action eventCompleted, StageSummaryStatAnim[] tItemsBefore)
	{
		base.FastForwardAnim(eventCompleted, tItemsBefore);

		// A fast-forward on an inactive or already finished stat only drops the caller's callback.
		if (IsActive && m_eState != EState.COMPLETED)
		{
			SetVisible(true);
			_MoveIn._EvEndShowing -= EvEndMoveIn;
			_MoveIn.SetVisible(true);
			_FadePerfect._EvEndShowing -= EvEndShowingPerfect;
			
			// The final readout is set directly; SetVisible is used rather than Visible, so the
			// panels do not play their show transitions.
			m_fTimer = m_fCountingTime;
			_TextPercent.audio.Stop();
			_TextPercent.text = FormatTime(m_nAccuracySeconds);
			_FadePerfect.SetVisible(true);
			
			m_eState = EState.COMPLETED;
		}
	}
}
