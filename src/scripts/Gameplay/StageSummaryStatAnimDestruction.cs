/*
 * Animates the share of stage units destroyed as a counting percentage and a filling ring, then,
 * when every unit was destroyed, shows a perfect panel with bonus points. Init computes the ratio,
 * bonus and counting time, and StartAnim enables Update, whose state machine runs UpdateProgress
 * each frame. Completion is reported at the end of counting, or, in the perfect case, only when
 * the panel's end-of-showing event reaches EvEndShowingPerfect. FastForwardAnim jumps straight to
 * the final display and state without firing completion.
 */
using UnityEngine;

public class StageSummaryStatAnimDestruction : StageSummaryStatAnim
{
	public TextMesh			_TextPercent;
	public float			_CountingTime = 0.5f;
	public GameObject		_RootProgressRingNotMax;
	public GameObject		_RootProgressRingMax;
	public Renderer			_RendererProgressRing;
	public Renderer			_RendererIcon;
	public Color			_ColorIconPerfect = Color.white;
	public float			_Delay;

	public DialogFadeMoveInOut	_FadePerfect;
	public TextMesh				_TextPerfectExtraPoints;

	// State-machine variables and enum
	private EState				m_eState;
	public enum EState
	{
		WAITING_TO_START,
		UPDATING_PROGRESS,
		SHOWING_PERFECT,
		COMPLETED
	}

	private bool	m_bIsPerfect;
	private float	m_fTimer;
	private float	m_fCountingTime = 0.5f;
	private float	m_fPercent;

	// Init (overriden) -----------------------------------------
	public override void Init ()
	{
		base.Init();
		// Assignment inside the condition: the stat is active only when the stage had units;
		// otherwise m_fPercent stays 0 and StartAnim completes at once.
		if (m_bIsActive = Stage.singleton._Stats_UnitsTotal > 0)
		{
				m_bIsPerfect = Stage.singleton._Stats_UnitsTotal == Stage.singleton._Stats_UnitsDestroyed;
			m_nExtraPoints = m_bIsPerfect ? GlobalGameData.singleton._BonusPointsForDestroyedObjects : 0;
			// For example, 3 units destroyed out of 4 gives 0.75.
			m_fPercent = (float)Stage.singleton._Stats_UnitsDestroyed / (float)Stage.singleton._Stats_UnitsTotal;
			_TextPercent.text = "0%";
			if (m_bIsPerfect)
			{
				_TextPerfectExtraPoints.text = "+" + GlobalGameData.singleton._BonusPointsForDestroyedObjects;
			}

			if (m_fPercent > 0)
			{
				// Counting time scales with the ratio, so a lower share finishes sooner: 0.5 s at
				// 0.75 gives 0.375 s.
				m_fCountingTime = _CountingTime * m_fPercent;
			}
		}
		// Subscribed even when the stat is inactive; FastForwardAnim is the place that
		// unsubscribes it.
		_FadePerfect._EvEndShowing += EvEndShowingPerfect;
	}
	// StartAnim (overriden) -------------------------------------
	public override void StartAnim (System.Action eventCompleted)
	{
		base.StartAnim(eventCompleted);
		if (m_fPercent > 0)
		{
			m_eState = EState.UPDATING_PROGRESS;
			enabled = true;
			_TextPercent.audio.Play();
		}
		else FireEventAnimCompleted();
	}

	// Update -------------------------------------------------
	void Update ()
	{
		// Every state except UPDATING_PROGRESS disables the component, so Update only ticks while
		// counting.
		switch (m_eState)
		{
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
		// _Delay is consumed in place, so the wait happens only once for this component.
		if (_Delay > 0)
		{
			_Delay -= Time.deltaTime;
			return;
		}

		m_fTimer += Time.deltaTime;
		if (m_fTimer < m_fCountingTime)
		{
			// The ring fills through the texture offset, -0.505 plus the displayed ratio; halfway
			// through counting at 0.75 the offset is -0.505 + 0.375.
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2((-0.505f) + (m_fTimer / m_fCountingTime * m_fPercent), 0));
			_TextPercent.text = Mathf.FloorToInt(m_fTimer / m_fCountingTime * m_fPercent * 100) + "%";
		}
		else
		{
			// Clamping the timer makes the final text equal the full ratio, floored: 0.75 gives
			// 75%.
			m_fTimer = m_fCountingTime;
			_TextPercent.audio.Stop();
			if (!m_bIsPerfect) _TextPercent.text = Mathf.FloorToInt(m_fTimer / m_fCountingTime * m_fPercent * 100) + "%";
			else _TextPercent.text = "100%";
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2((-0.505f) + m_fPercent, 0));

			_RootProgressRingMax.SetActive(m_bIsPerfect);
			_RootProgressRingNotMax.SetActive(!m_bIsPerfect);
			if (m_bIsPerfect)
			{
				_RendererIcon.material.color = _ColorIconPerfect;
				_TextPercent.color = _ColorIconPerfect;
				// Perfect case: completion waits for the panel's end-of-showing event rather than
				// firing here.
				_FadePerfect.Visible = true;
				_TextPerfectExtraPoints.audio.Play();
				m_eState = EState.SHOWING_PERFECT;
			}
			else
			{
				m_eState = EState.COMPLETED;
				FireEventAnimCompleted();
			}
		}
	}

	void EvEndShowingPerfect ()
	{
		m_eState = EState.COMPLETED;
		FireEventAnimCompleted();
	}

	// FastForwardAnim (overridden) ------------------------------------------
	public override void FastForwardAnim (System.Action eventCompleted)
	{
		base.FastForwardAnim(eventCompleted);
		if (IsActive && m_eState != EState.COMPLETED)
		{
			// After this, a later end-of-showing from the perfect panel no longer reaches
			// EvEndShowingPerfect.
			_FadePerfect._EvEndShowing -= EvEndShowingPerfect;
			
			m_fTimer = m_fCountingTime;
			_TextPercent.audio.Stop();
			if (!m_bIsPerfect) _TextPercent.text = Mathf.FloorToInt(m_fTimer / m_fCountingTime * m_fPercent * 100) + "%";
			else _TextPercent.text = "100%";
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2((-0.505f) + m_fPercent, 0));

			_RootProgressRingMax.SetActive(m_bIsPerfect);
			_RootProgressRingNotMax.SetActive(!m_bIsPerfect);
			if (m_bIsPerfect)
			{
				_RendererIcon.material.color = _ColorIconPerfect;
				_TextPercent.color = _ColorIconPerfect;
				_FadePerfect.SetVisible(true);
			}

			// No completion event is fired here; the base call already removed the callback.
			m_eState = EState.COMPLETED;
		}
	}
}
