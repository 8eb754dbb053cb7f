using UnityEngine;
using System;


/// <summary>
/// This is a bit tricky
/// 
/// want to navigate with a GamePad, but it is a GUIButton or ... so no PerformAction is defined
/// 
/// so this is just a Dummy that calls the Buttons components
/// 
/// </summary>
public class GamePadGUIBtnLeftRight : TDialogComponent
{
	public TDialogComponent	_LeftComponent;
	public TDialogComponent	_RightComponent;
	public AudioSource	_AudioSource;
	public AudioClip	_SfxSwicthGamePadFocus;
	public float		_SfxVolume = 1.0f;
	/// <summary>
	/// Defines the Random Pitch (x=Min, y=Max)
	/// </summary>
	public Vector2		_MinMaxPitch = Vector2.one;
	
	public bool	_OverridePitch = false;

	// Events //
	public event Action<TDialogComponent, int, Camera> EventPerformAction;
	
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
		case GamePad.EGamePadButton.ButtonL1:
			PerformAction(_LeftComponent);
			break;

		case GamePad.EGamePadButton.DPadRight:
		case GamePad.EGamePadButton.ButtonR1:
			PerformAction(_RightComponent);
			break;

		case GamePad.EGamePadButton.DPadUp:
			PlayAudio(_SfxSwicthGamePadFocus);
			SetNextComponent(_PadData._OnPressedUp);
			break;

		case GamePad.EGamePadButton.DPadDown:
			PlayAudio(_SfxSwicthGamePadFocus);
			SetNextComponent(_PadData._OnPressedDown);
			break;
		}
	}

	void PerformAction(TDialogComponent coDialogComponent)
	{
		PlayAudio(_SfxSwicthGamePadFocus);
		
		if(EventPerformAction != null)
		{
			EventPerformAction(coDialogComponent, -1, null);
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
