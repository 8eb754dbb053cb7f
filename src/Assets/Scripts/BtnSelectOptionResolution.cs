/*
 * Lets the player pick a screen resolution with the D-pad on a vertical list slider, keeping the
 * applied entry (m_nCurrentResolutionIndex) apart from the highlighted entry (m_nCurrentValue).
 * Init builds the list once. A press moves one step and enables Update, which after a hold delay
 * keeps stepping until release or a list end. The confirm button shows while the two indices
 * differ; EvNewResolutionAccepted commits the highlight and EvRevertResolution moves it back to
 * the applied entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BtnSelectOptionResolution : BtnSelectOption 
{
	public VerticalSliderStringsConsole _ItemSlider;
	public float _TimeToStartSpeedUp = 0.5f;	// Time we hold the up or down botton before activating speed up
	public float _TimeBtwSpeedUp = 0.25f;		// Time btw each incrament of item when holding up or down button in speed up mode
	public float _TimeToSelectNewRes = 3.0f;	// Seconds

	private List<Resolution> m_vResolutions = new List<Resolution>();
	private int m_nCurrentResolutionIndex;
	private int m_nCurrentValue;

	private int m_nDeltaNextIndex;
	private float m_fTimerToSpeedUp;
	private float m_fTimerSpeedUp;

	/// <summary>
	/// Both index properties need Init to have filled m_vResolutions first; on an empty list the
	/// indexer throws.
	/// </summary>
	public Resolution CurrentResolution
	{
		get
		{
			return m_vResolutions[m_nCurrentResolutionIndex];
		}
	}
	public Resolution SelectedResolution
	{
		get
		{
			return m_vResolutions[m_nCurrentValue];
		}
	}
	public bool IsNewResolutionSelected
	{
		get
		{
			return m_nCurrentValue != m_nCurrentResolutionIndex;
		}
	}

	public override void Init()
	{
		base.Init();

		// The list and slider labels are built only on the first Init; later calls just reset the
		// slider to the applied entry.
		if(m_vResolutions.Count == 0)
		{
			m_vResolutions = GetResolutions();

			string[] asResolutions = new string[m_vResolutions.Count];
			for(int index = 0; index < m_vResolutions.Count; ++index)
			{
				// Matches on width and height only, so when several entries share a size the last
				// one in the list wins; with no match the index stays 0.
				if(m_vResolutions[index].width == Screen.width)
				{
					if(m_vResolutions[index].height == Screen.height)
					{
						m_nCurrentResolutionIndex = index;
						
					}
				}
				// An entry 1920 wide and 1080 high gets the label "1920x1080".
				asResolutions[index] = m_vResolutions[index].width.ToString() +"x"+ m_vResolutions[index].height.ToString();
				
			}
			
			_ItemSlider.SetItems(asResolutions);
		}
		

		_ItemSlider.SetValueNow(m_nCurrentResolutionIndex);

		_ItemSlider.SetVisible(false);

		enabled = false;
	}

	void Update()
	{
		// Unscaled time keeps the repeat running while Time.timeScale is 0. With the defaults the
		// first repeated step comes about 0.75 s after the press (0.5 s delay plus one 0.25 s
		// interval), then one every 0.25 s.
		if(m_fTimerToSpeedUp < _TimeToStartSpeedUp)
		{
			m_fTimerToSpeedUp += Time.unscaledDeltaTime;
		}
		else
		{
			m_fTimerSpeedUp += Time.unscaledDeltaTime;
			if(m_fTimerSpeedUp >= _TimeBtwSpeedUp)
			{
				// Subtracting rather than zeroing carries the overshoot into the next interval, so
				// a slow frame does not stretch the rhythm.
				m_fTimerSpeedUp -= _TimeBtwSpeedUp;

				// Move
				_ItemSlider.Value += m_nDeltaNextIndex;

				// Stop when arriving to min or max
				if((m_nDeltaNextIndex >= 0 && _ItemSlider.Value >= _ItemSlider.MaxValue) ||
				   (m_nDeltaNextIndex <= 0 && _ItemSlider.Value <= 0))
				{
					m_nDeltaNextIndex = 0;

					m_fTimerSpeedUp = 0.0f;
					m_fTimerToSpeedUp = 0.0f;

					enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Acts only while the list is shown: re-running SetSelected(true) snaps the slider back to the
	/// applied entry and hides the confirm button.
	/// </summary>
	public void Refresh()
	{
		if(_ItemSlider.Visible == true)
		{
			_ItemSlider.SetVisible(false);

			SetSelected(true);

			_ItemSlider.SetVisible(true);
		}
	}

	protected override void SetSelected(bool bSelected)
	{
		base.SetSelected(bSelected);

		_ItemSlider.Visible = bSelected;

		if(bSelected == true)
		{
			_ItemSlider.SetValueNow(m_nCurrentResolutionIndex);
			
			_BtnConfirm.SetActive(false);
		}

		m_nDeltaNextIndex = 0;

		m_fTimerSpeedUp = 0.0f;
		m_fTimerToSpeedUp = 0.0f;
	
		enabled = false;
	}

	public override void SetVisible (bool bVisible)
	{
		base.SetVisible (bVisible);

		_ItemSlider.SetVisible (bVisible);
	}

	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		base.EvGamePadButtonPressed(eButton, performAction);

		// Up moves toward index 0; the press also arms the hold-repeat with a step of -1.
		if(eButton == GamePad.EGamePadButton.DPadUp)
		{
			// Move
			if(_ItemSlider.Value > 0)
			{
				_ItemSlider.Value--;
			}
			
			// Select
			if(_ItemSlider.Value >= 0)
			{
				m_nCurrentValue = _ItemSlider.Value;

				// Activate speed up trigger
				m_nDeltaNextIndex = -1;

				enabled = true;
			}

			_BtnConfirm.SetActive(IsNewResolutionSelected);
		}
		else if(eButton == GamePad.EGamePadButton.DPadDown)
		{
			// Move
			if(_ItemSlider.Value < _ItemSlider.MaxValue)
			{
				_ItemSlider.Value++;
			}
			
			// Select
			if(_ItemSlider.Value <= _ItemSlider.MaxValue)
			{
				m_nCurrentValue = _ItemSlider.Value;

				// Activate speed up trigger
				m_nDeltaNextIndex = 1;

				enabled = true;
			}

			_BtnConfirm.SetActive(IsNewResolutionSelected);
		}
	}

	public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		base.EvGamePadButtonReleased(eButton, performAction);

		if(eButton == GamePad.EGamePadButton.DPadUp ||
		   eButton == GamePad.EGamePadButton.DPadDown)
		{
			// Takes over the position reached by hold-repeat steps, which Update applies to the
			// slider only.
			if(_ItemSlider.Value != m_nCurrentValue)
			{
				m_nCurrentValue = _ItemSlider.Value;
			}

			m_nDeltaNextIndex = 0;

			m_fTimerSpeedUp = 0.0f;
			m_fTimerToSpeedUp = 0.0f;

			enabled = false;
		}
	}

	public void EvNewResolutionAccepted()
	{
		m_nCurrentResolutionIndex = m_nCurrentValue;

		_BtnConfirm.SetActive(false);
	}

	public void EvRevertResolution()
	{
		m_nDeltaNextIndex = 0;

		m_fTimerSpeedUp = 0.0f;
		m_fTimerToSpeedUp = 0.0f;

		enabled = false;

		m_nCurrentValue = m_nCurrentResolutionIndex;

		_ItemSlider.SetValueNow(m_nCurrentValue);
		
		_BtnConfirm.SetActive(false);
	}

	private List<Resolution> GetResolutions()
	{
		List<Resolution> listResolutions = new List<Resolution>();
		foreach(Resolution res in Screen.resolutions)
		{
			// Inserting at 0 reverses Screen.resolutions, so the list runs in the opposite order
			// to the platform's.
			listResolutions.Insert(0, res);
		}
		return listResolutions;
	}
}
