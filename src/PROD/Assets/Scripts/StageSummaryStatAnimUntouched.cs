/*
 * Animates the untouched-ship stat on the stage summary, with the same state flow as the stars
 * stat. It is active only when the Stage singleton reports that the ship took no damage. Then the
 * ring fills completely and the result is perfect, so the count ends by showing the fade panel,
 * and completion waits for its end-showing event. When inactive, its root object is hidden and
 * StartAnim reports completion at once.
 */
using UnityEngine;

public class StageSummaryStatAnimUntouched : StageSummaryStatAnim
{
	public enum EState
	{
		WAITING_TO_START,
		UPDATING_PROGRESS,
		SHOWING_PERFECT,
		COMPLETED,
	}
	
	public GameObject		_RootProgressRingNotMax;
	public GameObject		_RootProgressRingMax;
	public Renderer			_RendererProgressRing;
	public Renderer			_RendererIcon;
	public float			_CountingTime=0.5f;
	public float			_Delay;
	public DialogFadeMoveInOut _FadePerfect;
	public TextMesh			_TextPerfectExtraPoints;
	public Color			_ColorIconPerfect=Color.white;
	public GameObject		_Root;
	
	private float m_fCountingTime=0.5f;
	private EState m_eState;
	private bool m_bIsPerfect;
	private float m_fTimer;
	private float m_fPercent;
	
	//-------------------------------------------------------------------------
	public override void Init()
	{
		base.Init();
		
		m_bIsActive=(!TSingleton<Stage>.singleton._Stats_ShipTookDamage);
		if(m_bIsActive)
		{
			m_bIsPerfect=true;
			m_nExtraPoints=TSingleton<GlobalGameData>.singleton._BonusPointsForUntouched;
			// A fixed fraction of 1 makes the counting time equal _CountingTime and puts the final
			// ring offset at 0.495.
			m_fPercent=1f;
			_TextPerfectExtraPoints.text="+"+TSingleton<GlobalGameData>.singleton._BonusPointsForUntouched;
			
			m_fCountingTime=_CountingTime*m_fPercent;
		}
		else
		{
			// m_fPercent stays 0 on this path, which is what makes StartAnim complete immediately.
			_Root.SetActive(false);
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
			// Sound comes from this object's own AudioSource, not from a text object as in the
			// stars stat.
			audio.Play();
			this.enabled=true;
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
		// One-shot delay taken from the public field, as in the stars stat.
		if(_Delay>0)
		{
			_Delay-=Time.deltaTime;
			return;
		}
		
		m_fTimer+=Time.deltaTime;
		if(m_fTimer<m_fCountingTime)
		{
			// There is no percent text here; only the ring offset moves, from -0.505 toward 0.495.
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.505f + (m_fTimer / m_fCountingTime) * m_fPercent, 0));
		}
		else
		{
			m_fTimer=m_fCountingTime;
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.505f + m_fPercent, 0));
			audio.Stop();
			_RootProgressRingMax.SetActive(m_bIsPerfect);
			_RootProgressRingNotMax.SetActive(!m_bIsPerfect);
			_RendererIcon.material.color=_ColorIconPerfect;
			_FadePerfect.Visible=true;
			_TextPerfectExtraPoints.audio.Play();
			// Completion is left to EvEndShowingPerfect once the fade panel finishes showing.
			m_eState=EState.SHOWING_PERFECT;
		}
	}
	
	//-------------------------------------------------------------------------
	private void EvEndShowingPerfect()
	{
		m_eState=EState.COMPLETED;
		FireEventAnimCompleted();
	}
	
	//-------------------------------------------------------------------------
	public override void FastForwardAnim(System.Action eventCompleted)
	{
		base.FastForwardAnim(eventCompleted);
		
		if(IsActive&&m_eState!=EState.COMPLETED)
		{
			// Unsubscribing stops the fade's end event from reporting completion again after the
			// jump.
			_FadePerfect._EvEndShowing-=EvEndShowingPerfect;
			m_fTimer=m_fCountingTime;
			_RendererProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.505f + m_fPercent, 0));
			audio.Stop();
			_RootProgressRingMax.SetActive(m_bIsPerfect);
			_RootProgressRingNotMax.SetActive(!m_bIsPerfect);
			_RendererIcon.material.color=_ColorIconPerfect;
			_FadePerfect.SetVisible(true);
			m_eState=EState.COMPLETED;
		}
	}

}
