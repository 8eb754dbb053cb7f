using UnityEngine;
using System;


public class GamePadDifficultySwitcher : TDialogComponent
{
	/// <summary>
	/// Must be set from inspactor.
	/// 
	/// Button-array that will be selectable if log-in for more difficulty is required
	/// </summary>
	public TDialogComponent[] _BtnLogIn;
	public TDialogComponent _BtnStartGame;

	public AudioSource	_AudioSource;
	public AudioClip	_SfxSwicthGamePadFocus;
	public float		_SfxVolume = 1.0f;
	/// <summary>
	/// Defines the Random Pitch (x=Min, y=Max)
	/// </summary>
	public Vector2		_MinMaxPitch = Vector2.one;
	
	// Events //
	public event System.Action<bool> EventSwitchDifficulty; //true=next, false=prev //
	
	public override bool IsSelected
	{
		get
		{
			return base.IsSelected;
		}
		
		set
		{
			base.IsSelected = value;
			
			if(value && GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT && !IDGameCenterWrapper.singleton.IsLoggingIn)
			{
				//R: Force to login (but don't do this if we're awaiting input from Game Services UI).
				SetNextComponent(_BtnLogIn);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		IsSelected = false;
	}
	
	void Start()
	{
		if(_AudioSource == null)
		{
			_AudioSource = DialogManager.singleton._DefaultAudioSource;
		}
		if(_SfxSwicthGamePadFocus == null)
		{
			_SfxSwicthGamePadFocus = DialogManager.singleton._DefaultSfxOnSwitchGamePadFocus;
		}
	}

	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		//R: GamePad-And-Keyboard //////////////////////////////
		
		switch (eButton)
		{
		case GamePad.EGamePadButton.DPadLeft:
			SwitchToNextDifficulty(false);
			break;
		
		case GamePad.EGamePadButton.DPadRight:
			SwitchToNextDifficulty(true);
			break;
		
		case GamePad.EGamePadButton.DPadUp:
			SetNextComponent(_PadData._OnPressedUp);
			break;
		
		case GamePad.EGamePadButton.DPadDown:
			SetNextComponent(_PadData._OnPressedDown);
			break;

		case GamePad.EGamePadButton.ButtonL1:
			SwitchToNextDifficulty(false);
			break;

		case GamePad.EGamePadButton.ButtonR1:
			SwitchToNextDifficulty(true);
			break;

		case GamePad.EGamePadButton.ButtonX:
		case GamePad.EGamePadButton.ButtonEnter:
			SetNextComponent(_PadData._OnActionPerform);
			break;
		}
	}

	void SwitchToNextDifficulty(bool bNext)
	{
		PlaySwitchGamePadFocus();

		if(EventSwitchDifficulty != null)
		{
			EventSwitchDifficulty(bNext);
		}
	}

	// - GamePad Interface - //

	public override void PlaySwitchGamePadFocus()
	{
		PlayAudio(_SfxSwicthGamePadFocus);
	}

	// - End GamePad Interface - //

	void PlayAudio(AudioClip clip)
	{
		if(_AudioSource!=null && clip!=null)
		{
			_AudioSource.clip = clip;
			_AudioSource.volume = _SfxVolume * GameSettings.SfxVolume;
			_AudioSource.pitch = UnityEngine.Random.Range(_MinMaxPitch.x, _MinMaxPitch.y);
			_AudioSource.Play();
		}
	}
}
