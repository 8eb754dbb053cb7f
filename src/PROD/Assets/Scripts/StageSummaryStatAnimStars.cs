/*
 * Animates the stars stat on the stage summary. Init reads collected and total stars from the
 * Stage singleton and works out the collected fraction and the bonus for collecting them all.
 * StartAnim then enables Update, which moves a ring texture offset and a percent text over a time
 * scaled by that fraction. A perfect result shows the fade panel and completes only when that
 * panel raises its end-showing event; any other result completes as soon as the count ends.
 * FastForwardAnim jumps straight to the end view.
 */
using UnityEngine;

public class StageSummaryStatAnimStars : StageSummaryStatAnim
{
	public enum EState
	{
		WAITING_TO_START,
		UPDATING_PROGRESS,
		SHOWING_PERFECT,
		COMPLETED,
	}
	
	public TextMesh			_TextPercent;
	public GameObject		_RootProgressRingNotMax;
	public GameObject		_RootProgressRingMax;
	public Renderer			_RendererProgressRing;
	public Renderer			_RendererIcon;
	public float			_CountingTime=0.5f;
	public float			_Delay;
	public DialogFadeMoveInOut _FadePerfect;
	public TextMesh			_TextPerfectExtraPoints;
	public Color			_ColorIconPerfect=Color.white;
	
	/// <summary>
	/// Counting time actually used, scaled by the collected fraction so a partial ring fills at the
	/// same speed as a full one: 3 of 4 stars with _CountingTime 0.5 gives 0.375 seconds.
	/// </summary>
	private float m_fCountingTime=0.5f;
	private EState m_eState;
	private bool m_bIsPerfect;
	private float m_fTimer;
	private float m_fPercent;
	
	//-------------------------------------------------------------------------
	public override void Init()
	{
		base.Init();
		
		// With no stars in the stage the stat is inactive and m_fPercent stays 0, so StartAnim
		// reports completion at once.
		m_bIsActive=(TSingleton<Stage>.singleton._Stats_StarsTotal>0);
		if(m_bIsActive)
		{
			TSingleton<Stage>.singleton._Stats_StarsCollected=Mathf.Clamp(TSingleton<Stage>.singleton._Stats_StarsCollected, 0, TSingleton<Stage>.singleton._Stats_StarsTotal);
			m_bIsPerfect=(TSingleton<Stage>.singleton._Stats_StarsCollected>=TSingleton<Stage>.singleton._Stats_StarsTotal);
			m_nExtraPoints=(m_bIsPerfect)?TSingleton<GlobalGameData>.singleton._BonusPointsForAllStars:0;
			m_fPercent=(float)TSingleton<Stage>.singleton._Stats_StarsCollected/(float)TSingleton<Stage>.singleton._Stats_StarsTotal;
			_TextPercent.text="0%";
			if(m_bIsPerfect)
			{
				_TextPerfectExtraPoints.text="+"+TSingleton<GlobalGameData>.singleton._BonusPointsForAllStars;
			}
			
			// At zero stars collected the default counting time is kept, but StartAnim completes
			// straight away and never uses it.
			if(m_fPercent>0)
			{
				m_fCountingTime = _CountingTime * m_fPercent;
			}
		}
		_FadePerfect._EvEndShowing+=EvEndShowingPerfect;
	}
	
	//-------------------------------------------------------------------------
	public override void StartAnim(System.Action eventCompleted)
	{
		base.StartAnim(eventCompleted);
		
		if(m_fPercent>0)
		{
			m_eState=EState.UPDATING_PROGRESS;
			this.enabled=true;
			_TextPercent.audio.Play();
		}
		else
		{
			FireEventAnimCompleted();
		}
	}
	
	//-------------------------------------------------------------------------	
	// Update is called once per frame
	void Update ()
	{
		// Only UPDATING_PROGRESS does work; every other state disables the component, so Unity
		// stops calling Update until StartAnim enables it again.
		switch(m_eState)
		{
		case EState.WAITING_TO_START:
			{
				this.enabled=false;
				break;
			}
		case EState.UPDATING_PROGRESS:
			{
				UpdateProgress();
				break;
			}
		case EState.SHOWING_PERFECT:
			{
				this.enabled=false;
				break;
			}
		case EState.COMPLETED:
			{
				this.enabled=false;
				break;
			}
		default:
			{
				this.enabled=false;				
				break;
			}
		}
	}
	
	//-------------------------------------------------------------------------
	private void UpdateProgress()
	{
		// The start delay is taken from the public field itself, so after one run it stays at or
		// below zero.
		if(_Delay>0)
		{
			_Delay-=Time.deltaTime;
			return;
		}
		
		m_fTimer+=Time.deltaTime;
		if(m_fTimer<m_fCountingTime)
		{
			// Offset and text both scale with timer over counting time times the fraction: with 3
			// of 4 stars at 0.1875 of 0.375 seconds the text reads floor(0.5*0.75*100) = 37% and
			// the offset is -0.13.
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.505f + (m_fTimer / m_fCountingTime) * m_fPercent, 0));
			_TextPercent.text=Mathf.FloorToInt(((m_fTimer / m_fCountingTime) * m_fPercent)*100)+"%";
		}
		else
		{
			// Clamping the timer makes the ratio exactly 1, so the last text shows the true
			// percentage, such as 75%.
			m_fTimer=m_fCountingTime;
			_TextPercent.audio.Stop();
			if(!m_bIsPerfect)
			{
				_TextPercent.text=Mathf.FloorToInt(((m_fTimer / m_fCountingTime) * m_fPercent)*100)+"%";
			}
			else
			{
				_TextPercent.text="100%";				
			}
			
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.505f + m_fPercent, 0));
			_RootProgressRingMax.SetActive(m_bIsPerfect);
			_RootProgressRingNotMax.SetActive(!m_bIsPerfect);
			if(m_bIsPerfect)
			{
				_RendererIcon.material.color=_ColorIconPerfect;
				_TextPercent.color=_ColorIconPerfect;
				_FadePerfect.Visible=true;
				_TextPerfectExtraPoints.audio.Play();				
				// Completion for a perfect result is left to EvEndShowingPerfect.
				m_eState=EState.SHOWING_PERFECT;
			}
			else
			{
				m_eState=EState.COMPLETED;
				FireEventAnimCompleted();
			}
		}
	}
	
	//-------------------------------------------------------------------------
	private void EvEndShowingPerfect()
	{
		m_eState=EState.COMPLETED;
		FireEventAnimCompleted();
	}
	
	//-------------------------------------------------------------------------
	private void EvEndMoveIn()
	{
		
	}
	
	//-------------------------------------------------------------------------
	public override void FastForwardAnim(System.Action eventCompleted)
	{
		base.FastForwardAnim(eventCompleted);
		
		if(IsActive&&m_eState!=EState.COMPLETED)
		{
			// Unsubscribing keeps the fade's end event from reporting completion again after the
			// jump.
			_FadePerfect._EvEndShowing-=EvEndShowingPerfect;
			
			m_fTimer=m_fCountingTime;
			_TextPercent.audio.Stop();
			if(!m_bIsPerfect)
			{
				_TextPercent.text=Mathf.FloorToInt(((m_fTimer / m_fCountingTime) * m_fPercent)*100)+"%";
			}
			else
			{
				_TextPercent.text="100%";				
			}
			
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.505f + m_fPercent, 0));
			_RootProgressRingMax.SetActive(m_bIsPerfect);
			_RootProgressRingNotMax.SetActive(!m_bIsPerfect);
			if(m_bIsPerfect)
			{
				_RendererIcon.material.color=_ColorIconPerfect;
				_TextPercent.color=_ColorIconPerfect;
				_FadePerfect.SetVisible(true);
			}
			m_eState=EState.COMPLETED;
		}
	}

}
