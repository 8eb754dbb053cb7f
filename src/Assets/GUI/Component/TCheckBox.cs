/*
 * A touch-driven check box that swaps between a checked and an unchecked child object and plays a
 * sound for each touch phase. EvBtnDown raycasts against the collider and records the touch id.
 * EvBtnUp and EvBtnClick react only to that same id, so a press must begin on this control.
 * Whichever handler matches _ReactionType invokes the action callback. Of the three handlers, only
 * the up handler flips Selected. Start fills any unassigned clips from the DialogManager defaults.
 */
using UnityEngine;

public class TCheckBox : TDialogComponent
{
	public AudioSource			_AudioSource;
	public AudioClip			_SfxOnTouchDown;
	public AudioClip			_SfxOnTouchUp;
	public AudioClip			_SfxOnTouchClick;
	public AudioClip			_SfxOnPerformAction;
	
	public GameObject			_GameObject_Checked;
	public GameObject			_GameObject_NOTChecked;
	
	private bool m_bEnabled = true;
	
	public float 				_AudioVolume = 1.0f;
	
	private bool m_bSelected = false;
	
	public override bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
		set
		{
			m_bEnabled = value;
		}
	}
	
	public bool Selected
	{
		get
		{
			return m_bSelected;
		}
		set
		{
			m_bSelected = value;
			// Both objects must be assigned for the visuals to follow; with either missing, only
			// the stored flag changes.
			if(_GameObject_Checked && _GameObject_NOTChecked)
			{
				if(value)
				{
					_GameObject_Checked.SetActive(true);
					_GameObject_NOTChecked.SetActive(false);
				}
				else
				{
					_GameObject_Checked.SetActive(false);
					_GameObject_NOTChecked.SetActive(true);
				}
			}
		}
	}
	
	void Start ()
	{
		// The audio source is always replaced by the DialogManager default, but clips are replaced
		// only when unset. _SfxOnPerformAction gets no default, so while it is null each handler
		// plays its own phase sound instead.
		_AudioSource = DialogManager.singleton._DefaultAudioSource;
		
		if(!_SfxOnTouchDown)
			_SfxOnTouchDown = DialogManager.singleton._DefaultSfxOnTouchDown;
		if(!_SfxOnTouchUp)
			_SfxOnTouchUp = DialogManager.singleton._DefaultSfxOnTouchUp;
		if(!_SfxOnTouchClick)
			_SfxOnTouchClick = DialogManager.singleton._DefaultSfxOnTouchClick;
	}
	
	public override bool EvBtnDown (Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// Cleared before the hit test so that a press that misses drops any earlier touch, and
		// later up or click events for that id are ignored.
		m_nTouchID = -1;
		RaycastHit coHit;

		if (IsActive && m_bEnabled && _Collider.Raycast(coRay, out coHit, Mathf.Infinity))
		{
			m_nTouchID = nID;

			if (_ReactionType == EReactionType.OnTouchDown && performAction != null)
			{
				performAction(this, nID, coCamera);
				
				if(_SfxOnPerformAction)
					PlayAudio(_SfxOnPerformAction);
				else
					PlayAudio(_SfxOnTouchDown);
			}
			else
				PlayAudio(_SfxOnTouchDown);
		}
		
		// True tells the caller that the press landed on this control and now owns this touch id.
		return m_nTouchID != -1;
	}
	
	public override bool EvBtnUp (Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// The id is cleared on the first matching release, so a second up event for the same touch
		// returns false.
		if (m_nTouchID == nID)
		{
			m_nTouchID = -1;

			RaycastHit coHit;

			// The ray is tested again here: releasing off the control still plays the up sound but
			// neither toggles nor fires the action.
			if (_ReactionType == EReactionType.OnTouchUp && performAction != null && _Collider.Raycast(coRay, out coHit, Mathf.Infinity))
			{
				// Toggled before the callback so that the action sees the new state.
				Selected = !Selected;
				performAction(this, nID, coCamera);
				
				if(_SfxOnPerformAction)
					PlayAudio(_SfxOnPerformAction);
				else
					PlayAudio(_SfxOnTouchUp);
			}
			else
				PlayAudio(_SfxOnTouchUp);
				
			// Returns true whenever the id matched, even if the release missed the collider.
			return true;
		}
		
		return false;
	}
	
	public override bool EvBtnClick (int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// Unlike the up handler, this neither raycasts nor clears m_nTouchID.
		if (m_nTouchID == nID)
		{
			if (_ReactionType == EReactionType.OnClick && performAction != null)
			{
				performAction(this, nID, coCamera);
				
				if(_SfxOnPerformAction)
					PlayAudio(_SfxOnPerformAction);
				else
					PlayAudio(_SfxOnTouchClick);
			}
			else
				PlayAudio(_SfxOnTouchClick);
				
			return true;
		}

		return false;
	}
	
	private void PlayAudio(AudioClip clip)
	{
		if(_AudioSource && clip)
		{
			_AudioSource.clip = clip;
			// The control's own volume scales the global setting, e.g. 0.8 × a SfxVolume of 0.5
			// plays at 0.4.
			_AudioSource.volume = _AudioVolume * GameSettings.SfxVolume;
			_AudioSource.Play();
		}
	}
}
