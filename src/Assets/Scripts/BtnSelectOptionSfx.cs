/*
 * Lets the player set the sound-effects volume with the D-pad on a slider, writing each change
 * straight to GameSettings.SfxVolume and playing a click so the new level is heard at once. A
 * press moves one _DeltaVolume step and, unless the slider has reached 1 or 0, enables Update,
 * which repeats the step after the hold delay until release or a limit. No confirmation is used,
 * so the confirm button is kept hidden.
 */
using UnityEngine;
using System;

public class BtnSelectOptionSfx : BtnSelectOption
{
	public VerticalSliderConsole _VolumeSlider;
	public float _DeltaVolume = 0.1f;
	public float _TimeToStartSpeedUp = 0.5f;	// Time we hold the up or down botton before activating speed up
	public float _TimeBtwSpeedUp = 0.25f;		// Time btw each incrament of item when holding up or down button in speed up mode

	private float m_fTimerToSpeedUp;
	private float m_fTimerSpeedUp;
	private float m_fDeltaVolume;

	public override void Init()
	{
		base.Init();

		// The slider starts from the stored volume; Update stays off until a D-pad press.
		_VolumeSlider.SetValueNow(GameSettings.SfxVolume);
		_VolumeSlider.SetVisible(false);
		
		enabled = false;
	}

	protected override void SetSelected(bool bSelected)
	{
		base.SetSelected(bSelected);

		_VolumeSlider.Visible = bSelected;
		
		_BtnConfirm.SetActive(false);
		
		m_fDeltaVolume = 0.0f;
		
		m_fTimerSpeedUp = 0.0f;
		m_fTimerToSpeedUp = 0.0f;
		
		enabled = false;
	}

	public override void SetVisible(bool bVisible)
	{
		base.SetVisible (bVisible);

		_VolumeSlider.SetVisible (bVisible);
	}
	
	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		base.EvGamePadButtonPressed(eButton, performAction);
		
		if(eButton == GamePad.EGamePadButton.DPadUp)
		{
			// Move
			_VolumeSlider.Value += _DeltaVolume;

			GameSettings.SfxVolume = _VolumeSlider.Value;

			// Uses this button's own click clip when set, otherwise the dialog manager's default.
			PlayAudio(_SfxGamePadBtnDown != null ? _SfxGamePadBtnDown : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
			
			// Speed up
			if(_VolumeSlider.Value < 1.0f)
			{
				m_fDeltaVolume = _DeltaVolume;
				enabled = true;
			}
		}
		else if(eButton == GamePad.EGamePadButton.DPadDown)
		{
			// Move
			_VolumeSlider.Value -= _DeltaVolume;

			GameSettings.SfxVolume = _VolumeSlider.Value;

			PlayAudio(_SfxGamePadBtnDown != null ? _SfxGamePadBtnDown : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
			
			// Speed up
			if(_VolumeSlider.Value > 0.0f)
			{
				m_fDeltaVolume = -_DeltaVolume;
				enabled = true;
			}
		}
	}
	
	public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		base.EvGamePadButtonReleased(eButton, performAction);

		if(eButton == GamePad.EGamePadButton.DPadUp ||
		   eButton == GamePad.EGamePadButton.DPadDown)
		{
			m_fDeltaVolume = 0.0f;

			m_fTimerSpeedUp = 0.0f;
			m_fTimerToSpeedUp = 0.0f;

			enabled = false;
		}
	}

	void Update()
	{
		if(m_fTimerToSpeedUp < _TimeToStartSpeedUp)
		{
			m_fTimerToSpeedUp += Time.unscaledDeltaTime;
		}
		else
		{
			m_fTimerSpeedUp += Time.unscaledDeltaTime;
			if(m_fTimerSpeedUp >= _TimeBtwSpeedUp)
			{
				// Each step is saved and sounded, so holding up from 0.5 with the default 0.1 step
				// saves and clicks at about 0.6, then 0.7, and so on up to the top.
				m_fTimerSpeedUp -= _TimeBtwSpeedUp;
				
				// Move
				_VolumeSlider.Value += m_fDeltaVolume;

				GameSettings.SfxVolume = _VolumeSlider.Value;
				
				PlayAudio(_SfxGamePadBtnDown != null ? _SfxGamePadBtnDown : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
				
				// Stop when arriving to min or max
				if((m_fDeltaVolume >= 0 && _VolumeSlider.Value >= 1.0f) ||
				   (m_fDeltaVolume <= 0 && _VolumeSlider.Value <= 0.0f))
				{
					m_fDeltaVolume = 0.0f;
					
					m_fTimerSpeedUp = 0.0f;
					m_fTimerToSpeedUp = 0.0f;
					
					enabled = false;
				}
			}
		}
	}
}
