/*
 * Button for a normal stage that wraps stage data and an icon and adds locked variants of the
 * selection colours. When selected, it sets the A button label and shows a pop-up explaining why
 * the stage cannot be played. Playability depends on both the stage data and the Enabled flag, so
 * changing Enabled re-runs SetSelected to recolour. Init sets up data and icon and InitStatus
 * loads their state and repaints; SetUnlocked followed by the first selection moves a stage from
 * UNLOCKED_NOT_SELECTED to UNLOCKED.
 */
using UnityEngine;

public class BtnSelectStageNormal : BtnSelectStage
{
	public TextMesh _HiScore;
	public StageDataNormalConsole _StageData;
	public StageIconNormal _StageIcon;
	public DialogSelectStageMsg _PopUpMsg;
	
	public Color _ColorLockedSelected = Color.white;
	public Color _ColorLockedNotSelected = Color.white;
	
	public Color _ColorNameLockedSelected = Color.white;
	public Color _ColorNameLockedNotSelected = Color.white;
	
	protected bool m_bIsEnabled = true;
	
	public override bool Enabled
	{
		get
		{
			return m_bIsEnabled;
		}
		set
		{
			m_bIsEnabled = value;
			
			// Recolours with the current selection, since IsPlayable reads m_bIsEnabled.
			SetSelected(m_bIsSelected);
		}
	}
	public override bool HasMissionsJustCompleted
	{
		get
		{
			return _StageData.HasMissionJustUnlocked;
		}
	}
	public override bool IsPlayable
	{
		get
		{
			return _StageData.IsPlayable && m_bIsEnabled;
		}
	}
	public override bool IsStageCompleted
	{
		get
		{
			return _StageData.IsCompleted;
		}
	}
	public override bool IsStageJustUnlocked
	{
		get
		{
			return _StageData.IsJustUnlocked;
		}
	}
	public override int TotalNumMedals 
	{
		get
		{
			return _StageData.TotalNumMedals;
		}
	}
	public override Vector3 LocalPosition
	{
		get { return _StageIcon.transform.localPosition; }
	}
	public override bool RequireIAPToPlay
	{
		get
		{
			return _StageData.RequireInAppToPlay;
		}
	}
	
	public override void Init(int nStageNr, DialogSelectStageConsole coDialog)
	{
		// base.Init calls the overridden SetSelected(false) before _StageData.Init runs;
		// InitStatus repaints again once the state is loaded.
		base.Init(nStageNr, coDialog);
		
		_StageData.Init(nStageNr, coDialog);
		_StageIcon.Init(_StageData);
		
		_HiScore.text = Util.FormatScore(_StageData.HiScore);

		if(_PopUpMsg != null)
		{
			_PopUpMsg.HideNow ();
		}
	}
	public override void InitStatus(DialogSelectStageConsole coDialog)
	{
		base.InitStatus (coDialog);
		
		_StageData.InitState(coDialog);
		_StageIcon.InitState(_StageData);
		
		SetSelected (false);
	}
	
	protected override void SetSelected(bool bSelected)
	{
		m_bIsSelected = bSelected;
		
		if(_BorderGUI != null)
		{
			// Picks one of four colours: selected and playable gives _ColorSelected, selected and
			// not playable gives _ColorLockedSelected, and the not-selected pair splits the same
			// way.
			_BorderGUI.renderer.material.SetColorKeepAlpha(m_bIsSelected ? IsPlayable ? _ColorSelected : _ColorLockedSelected : 
			                                        IsPlayable ? _ColorNotSelected : _ColorLockedNotSelected);
		}
		_Name.SetColorKeepAlpha(m_bIsSelected ? IsPlayable ? _ColorNameSelected : _ColorNameLockedSelected : 
			                        IsPlayable ? _ColorNameNotSelected : _ColorNameLockedNotSelected);
		
		if(_StageData != null)
		{
			_StageData.Selected = m_bIsSelected;
		}
		if(_StageIcon != null)
		{
			_StageIcon.Selected = m_bIsSelected;
		}
		
		_HiScore.SetColorKeepAlpha(m_bIsSelected   ? IsPlayable ? _ColorSelected : _ColorLockedNotSelected : 
			                       IsPlayable ? _ColorNotSelected : _ColorLockedNotSelected);
		
		// The first selection of a just-unlocked stage consumes that state by marking it UNLOCKED.
		if(bSelected &&_StageData.IsJustUnlockedNotSelected)
		{
			_StageData.StageState = StageDataConsole.EStageStatus.UNLOCKED;
		}
		
		if(m_bIsSelected)
		{
			// A playable stage labels A for selection, a stage that needs a purchase labels it
			// with the purchase text, and otherwise A is hidden.
			if(IsPlayable)
			{
				_BtnA.Visible = true;
				_BtnA._Text.text = TSingleton<LocalizationManager>.singleton.GetText("ID_CONSOLE_TUTORIAL_SELECT");
			}
			else if(RequireIAPToPlay)
			{
				_BtnA.Visible = true;
				_BtnA._Text.text = TSingleton<LocalizationManager>.singleton.GetText("ID_CONSOLE_AP2");
			}
			else
			{
				_BtnA.Visible = false;
			}

			_BtnX.Visible = _BtnX.Enabled;
			
			_AlignConsoleButtons.Align();
			
			if(_PopUpMsg != null)
			{
				// A stage that is disabled but not locked gets the ID_TUTORIAL_HANGAR_POPUP text
				// and a locked stage gets the requirements list; any other case leaves the pop-up
				// as it is.
				if(!Enabled && _StageData.StageState != StageDataConsole.EStageStatus.LOCKED)
				{
					_PopUpMsg.Show(TSingleton<LocalizationManager>.singleton.GetText("ID_TUTORIAL_HANGAR_POPUP"));
				}
				else if(_StageData.StageState == StageDataConsole.EStageStatus.LOCKED)
				{
					_PopUpMsg.Show(GetRequirementsText());
				}
			}
		}
		else
		{
			if(_PopUpMsg != null)
			{
				_PopUpMsg.Visible = false;
			}
		}
	}
	
	public override void UpdatetMissionJustUnlocked()
	{
		// The icon is refreshed only when the data reports that something changed.
		if(_StageData.UpdateMissionsJustCompleted())
		{
			_StageIcon._IconMissions.UpdateMissionsJustCompleted();
		}
	}
	public override void UpdatetDifficultiesJustUnlocked(int nStageNr) 
	{
		_StageIcon._IconMissions.UpdatetDifficultiesJustUnlocked(nStageNr);
	}
	public override bool HasDifficultiesJustUnlocked() 
	{
		return _StageIcon._IconMissions.HasDifficultiesJustUnlocked();
	}
	public override void SetUnlocked()
	{
		_StageData.StageState = StageDataConsole.EStageStatus.UNLOCKED_NOT_SELECTED;
		_StageIcon.ShowJustUnlocked();
	}
	public override void SetIconVisible(string strIconName, bool bVisible)
	{
		_StageIcon.SetIconVisible(strIconName, bVisible);
	}
	
	private string GetRequirementsText()
	{
		// A purchase requirement replaces all other requirement lines, and its second text is
		// wrapped in a rich-text colour tag.
		if(_StageData.RequireInAppToPlay)
		{
			string strText = TSingleton<LocalizationManager>.singleton.GetText("ID_CONSOLE_AP1") +"\n<color=#00ffff>" +
				TSingleton<LocalizationManager>.singleton.GetText("ID_CONSOLE_AP2")+"</color>";
			return strText;
		}
		else
		{
			string strText = TSingleton<LocalizationManager>.singleton.GetText("ID_M_093");
			if(_StageData.RequirePrevStageToPlay)
			{
				strText += "\n"+TSingleton<LocalizationManager>.singleton.GetText("ID_M_090");
			}
			// Each unmet condition adds one line; with RequireMedalsToPlay at 5, the medal line is
			// the formatted text with 5 filled in.
			if(_StageData.RequireMedalsToPlay > 0)
			{
				strText += "\n"+string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_028"), _StageData.RequireMedalsToPlay);
			}
			
			return strText;
		}
	}
}
