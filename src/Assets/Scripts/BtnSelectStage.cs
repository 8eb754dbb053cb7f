/*
 * Base class for stage-select buttons: it stores the 1-based stage number, writes the name label,
 * colours border and name by selection state and plays a press sound. The stage-state properties
 * and hooks here return false, zero or nothing, and subclasses override them. Writes to IsSelected
 * go through the virtual SetSelected so those overrides run.
 */
using UnityEngine;
using System;

public class BtnSelectStage : MovingMenuButton 
{
	public TextMesh _Name;
	public DialogMoveFromTo _HiScoreAnim;
	public AudioClip _SfxGamePadBtnDownActive;
	public AudioClip _SfxGamePadBtnDownNotActive;
	
	public Color _ColorSelected = Color.white;
	public Color _ColorNotSelected = Color.white;
	
	public Color _ColorNameSelected = Color.white;
	public Color _ColorNameNotSelected = Color.white;
	
	public DialogGamePadButton _BtnA;
	public DialogGamePadButton _BtnB;
	public DialogGamePadButton _BtnX;
	
	public AlignConsoleButtons _AlignConsoleButtons;

	protected bool m_bIsSelected;
	protected int m_nStageNr = 1;

	public override bool IsSelected 
	{
		get
		{
			return m_bIsSelected;
		}
		set
		{
			SetSelected(value);
		}
	}
	public virtual bool IsPlayable
	{
		get
		{
			return false;
		}
	}
	public virtual Vector3 LocalPosition
	{
		get { return Vector3.zero; }
	}
	public virtual bool IsStageCompleted
	{
		get
		{
			return false;
		}
	}
	public virtual bool IsStageJustUnlocked
	{
		get
		{
			return false;
		}
	}
	public virtual bool HasMissionsJustCompleted
	{
		get
		{
			return false;
		}
	}
	public virtual bool RequireIAPToPlay
	{
		get
		{
			return false;
		}
	}

	public int StageNr 
	{
		get
		{
			return m_nStageNr;
		}
	}
	public int StageIndex 
	{
		get
		{
			// Zero-based form of the stage number: stage 1 gives index 0.
			return m_nStageNr-1;
		}
	}

	public virtual int TotalNumMedals 
	{
		get
		{
			return 0;
		}
	}

	public virtual void Init(int nStageNr, DialogSelectStageConsole coDialog)
	{
		m_nStageNr = nStageNr;

		// Stage 7 gets the localized prefix, a space and "07" through the D2 format.
		_Name.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_026") +" "+nStageNr.ToString("D2");

		SetSelected (false);
	}
	public virtual void InitStatus(DialogSelectStageConsole coDialog)
	{
	}
	public virtual void Refresh()
	{
	}
	protected virtual void SetSelected(bool bSelected)
	{
		m_bIsSelected = bSelected;
		
		if(_BorderGUI != null)
		{
			// The border is optional; the name label is required.
			_BorderGUI.renderer.material.SetColor(m_bIsSelected ? _ColorSelected : _ColorNotSelected);
		}
		
		_Name.color = m_bIsSelected ? _ColorNameSelected : _ColorNameNotSelected;
	}

	public override void SetVisible(bool bVisible)
	{
		base.SetVisible(bVisible);
	}

	public virtual void UpdatetMissionJustUnlocked()
	{
	}
	public virtual void UpdatetDifficultiesJustUnlocked(int nStageNr) 
	{
	}
	public virtual bool HasDifficultiesJustUnlocked() 
	{
		return false;
	}
	public virtual void SetUnlocked() 
	{
	}

	public virtual void SetIconVisible(string strIconName, bool bVisible)
	{
	}

	public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
	{
		// Runs the base press handling first, then the sound, so a subclass can silence it by
		// overriding PlaySfxOnTouchDown.
		base.EvGamePadBtnDown(performAction);

		PlaySfxOnTouchDown();
	}

	public virtual void PlaySfxOnTouchDown()
	{
		// Falls back to the dialog manager's shared source when this object has none.
		AudioSource audioSource = audio;
		if(audio == null)
		{
			audioSource = TSingleton<DialogManager>.singleton._DefaultAudioSource;
		}
		// A stage that can be bought counts as active for the sound even when it cannot be played
		// yet; a missing clip falls back to the default click.
		if(IsPlayable || RequireIAPToPlay)
		{
			audioSource.playClip (_SfxGamePadBtnDownActive != null ? _SfxGamePadBtnDownActive : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
		}
		else
		{
			audioSource.playClip (_SfxGamePadBtnDownNotActive != null ? _SfxGamePadBtnDownNotActive : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
		}
	}

	public override void SetWidth(float fPercent)
	{
		base.SetWidth (fPercent);

		// Keeps the hi-score animation at the same percentage as the button width.
		if(_HiScoreAnim != null)
		{
			_HiScoreAnim.SetPosNow(fPercent);
		}
	}
}
