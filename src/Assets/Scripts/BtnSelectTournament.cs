/*
 * Stage-select button for the tournament. Each frame it writes a countdown or a not-logged-in text
 * into the status label and recolours the button when playability changes. Colours for border,
 * name and status are picked by selection and by whether the tournament can be played, with the
 * status colour keyed to the cached m_bIsPlayable. A press starts a game-center log-in, plays a
 * refusal sound or runs the base press handling, and the base press sound is silenced.
 */
using UnityEngine;
using System;

public class BtnSelectTournament : BtnSelectStage 
{
	public AudioClip _SfxStartTournament;
	
	public TournamentStatusPanel _TournamentStatusPanel;
	public TextMesh _Status;
	public StageDataTournamentConsole _StageData;
	public StageIconTournament _StageIcon;
	
	public Color _ColorNotActiveSelected = Color.white;
	public Color _ColorNotActiveNotSelected = Color.red;
	
	public Color _ColorNameNotActiveSelected = Color.white;
	public Color _ColorNameNotActiveNotSelected = Color.red;

	public Color _ColorStatusActiveSelected = Color.white;
	public Color _ColorStatusActiveNotSelected = Color.white;
	public Color _ColorStatusNotActiveSelected = Color.red;
	public Color _ColorStatusNotActiveNotSelected = Color.red;
	
	private bool m_bIsPlayable;
	
	public override int TotalNumMedals 
	{
		get
		{
			return _StageData.TotalNumMedals;
		}
	}
	public override bool IsPlayable
	{
		get
		{
			return _StageData.IsPlayable;
		}
	}
	public override bool IsStageCompleted
	{
		get
		{
			return _StageData.IsCompleted;
		}
	}
	public override Vector3 LocalPosition
	{
		get { return _StageIcon.transform.localPosition; }
	}
	
	void Update()
	{
		if(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			// Rounded up to whole seconds, so 0.2 s left still shows 00:00:01.
			float fTimeLeft = (float)Tournament.singleton.getTimeSpan().TotalSeconds;
			
			TimeSpan t = new TimeSpan(0, 0, Mathf.CeilToInt(fTimeLeft));
			
			if(_StageData.IsTournamentActive)
			{
				if(t.TotalSeconds > 0.0d)
				{
					// Hours do not wrap at 24: 90061.2 s rounds up to 90062 s and shows
					// "25:01:02".
					_Status.text = Mathf.FloorToInt((float)t.TotalHours).ToString("D2")+":"+t.Minutes.ToString("D2")+":"+t.Seconds.ToString("D2");
				}
				else
				{
					// Zero or negative time left shows all zeros.
					_Status.text = "00:00:00";
				}
				_Status.SetColorKeepAlpha(m_bIsSelected ? _ColorStatusActiveSelected : _ColorStatusActiveNotSelected);
			}
			else
			{
				if(t.TotalSeconds > 0.0d)
				{
					_Status.text = Mathf.FloorToInt((float)t.TotalHours).ToString("D2")+":"+t.Minutes.ToString("D2")+":"+t.Seconds.ToString("D2");
				}
				else
				{
					_Status.text = "00:00:00";
				}
				_Status.SetColorKeepAlpha(m_bIsSelected ? _ColorStatusNotActiveSelected : _ColorStatusNotActiveNotSelected);
			}
		}
		else
		{
			_Status.text = TSingleton<LocalizationManager>.singleton.GetText("ID_NOT_LOGGED");
			_Status.SetColorKeepAlpha(m_bIsSelected ? _ColorStatusNotActiveSelected : _ColorStatusNotActiveNotSelected);
		}

		// m_bIsPlayable caches the last state, so the three colours are repainted only on an
		// actual change; this also overrides the status colour set earlier in this frame.
		if(m_bIsPlayable != IsPlayable)
		{
			m_bIsPlayable = IsPlayable;

			// Change colors if the state has changed
			if(_BorderGUI != null)
			{
				_BorderGUI.renderer.material.SetColorKeepAlpha(m_bIsSelected ? m_bIsPlayable ? _ColorSelected : _ColorNotActiveSelected : 
					m_bIsPlayable ? _ColorNotSelected : _ColorNotActiveNotSelected);
			}
			_Name.SetColorKeepAlpha(m_bIsSelected ? m_bIsPlayable ? _ColorNameSelected : _ColorNameNotActiveSelected : 
				m_bIsPlayable ? _ColorNameNotSelected : _ColorNameNotActiveNotSelected);

			_Status.SetColorKeepAlpha(m_bIsSelected ? m_bIsPlayable ? _ColorStatusActiveSelected : _ColorStatusNotActiveSelected :
				m_bIsPlayable ? _ColorStatusActiveNotSelected : _ColorStatusNotActiveNotSelected);
		}
	}
	
	/// <summary>
	/// Does not call base.Init, so the name comes from a single localized text with no stage
	/// number. m_bIsPlayable is set last, so SetSelected here still sees the earlier cached value
	/// and Update reacts only to changes after Init.
	/// </summary>
	public override void Init(int nStageNr, DialogSelectStageConsole coDialog)
	{
		_StageData.Init(nStageNr, coDialog);
		_StageIcon.Init(_StageData);
		
		m_nStageNr = nStageNr;

		_Name.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_008");
		
		SetSelected (false);

		m_bIsPlayable = IsPlayable;
	}
	public override void InitStatus(DialogSelectStageConsole coDialog)
	{
		base.InitStatus (coDialog);
		
		_StageData.InitState(coDialog);
		_StageIcon.InitState(_StageData);
		
		_TournamentStatusPanel.Init(_StageData);
	}
	
	protected override void SetSelected(bool bSelected)
	{
		m_bIsSelected = bSelected;
		
		if(_BorderGUI != null)
		{
			_BorderGUI.renderer.material.SetColorKeepAlpha(m_bIsSelected ? IsPlayable ? _ColorSelected : _ColorNotActiveSelected : 
			                                        IsPlayable ? _ColorNotSelected : _ColorNotActiveNotSelected);
		}
		_Name.SetColorKeepAlpha(m_bIsSelected ? IsPlayable ? _ColorNameSelected : _ColorNameNotActiveSelected : 
			                        IsPlayable ? _ColorNameNotSelected : _ColorNameNotActiveNotSelected);
				
		if(_StageData != null)
		{
			_StageData.Selected = m_bIsSelected;
		}
		if(_StageIcon != null)
		{
			_StageIcon.Selected = m_bIsSelected;
		}
		
		// The status panel follows selection; on selection the A button is shown only for a
		// playable tournament and X always.
		_TournamentStatusPanel.Selected = bSelected;
		
		_Status.SetColorKeepAlpha(m_bIsSelected   ? m_bIsPlayable ? _ColorStatusActiveSelected : _ColorStatusNotActiveSelected : 
			                       m_bIsPlayable ? _ColorStatusActiveNotSelected : _ColorStatusNotActiveNotSelected);
		
		if(bSelected)
		{
			_BtnA.Visible = IsPlayable;

			_BtnX.Visible = true;
			
			_AlignConsoleButtons.Align();
		}
	}
	
	public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
	{
		// Three cases, in order. Enough completed stages but not logged in plays the active sound
		// and starts a log-in. Otherwise an unplayable tournament plays the refusal sound. Only a
		// playable one reaches the base press handling. This method uses the object's own
		// AudioSource with no fallback.
		if(_StageData.HasRequiredNumCompletedStages && !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			audio.clip = _SfxGamePadBtnDownActive;
			audio.Play();
			
			TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		}
		else if(!IsPlayable)
		{
			audio.clip = _SfxGamePadBtnDownNotActive;
			audio.Play();
		}
		else
		{
			audio.clip = null;
			base.EvGamePadBtnDown(performAction);
		}
	}
	
	/// <summary>
	/// Empty override: the inherited press handler calls this, and the sounds are already chosen in
	/// EvGamePadBtnDown.
	/// </summary>
	public override void PlaySfxOnTouchDown()
	{
	}
}
