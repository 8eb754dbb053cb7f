/*
 * A horizontal slider control for the dialog UI: it maps a value in 0..1 to a handle offset of up
 * to _MaxDeltaX along local x, and can scale a bar to match. Touch input arrives through the EvBtn
 * overrides. A press enables the component so Update tracks the pointer each frame, and a release
 * disables it again. Gamepad left and right step the value, while up and down pass focus to
 * neighbouring components. Every change goes through the Value setter, and sounds share one
 * AudioSource through PlayAudio.
 */
using UnityEngine;
using System;

public class SliderHorizontal : TSlider
{
	/// <summary>
	/// Start overwrites this with the shared GUI camera, replacing any camera set in the inspector.
	/// </summary>
	public	Camera			_GUICamera;
	/// <summary>
	/// Local x distance the handle travels from value 0 to value 1; Update also divides by it, so
	/// it must not be zero.
	/// </summary>
	public	float			_MaxDeltaX	= 10.0f;

	public	Transform		_ValueBar;
	
	public	AudioClip		_SfxTouchDown;
	public	AudioClip		_SfxTouchUp;
	public	AudioClip		_SfxClick;

	public	AudioSource		_AudioSource;
	public	float			_SfxVolume	= 1.0f;
	/// <summary>
	/// Random pitch range for each sound; the default (1,1) keeps pitch at 1.
	/// </summary>
	public	Vector2			_MinMaxPitch	= Vector2.one;
	public	AudioClip		_SfxSwicthGamePadFocus;
	public	bool			_OverridePitch = false;

	protected	Vector3	m_vTouchCurrentPos;
	protected	Vector3	m_vTouchPrevPos;

	/// <summary>
	/// Local position captured in Awake; value 0 sits at its x.
	/// </summary>
	Vector3	m_vInitPos;
	Transform	m_COTransform;

	/// <summary>
	/// Amount added or removed per gamepad press, before clamping.
	/// </summary>
	public	float			_GamePadDeltaValue = 0.1f;

	public event Action EventBtnUp;
	public event Action EventBtnClick;

	/// <summary>
	/// The setter clamps to 0..1 and does nothing when the clamped value equals the current one, so
	/// pushing past an end fires no event. Otherwise it stores the previous value, moves the handle
	/// to initial x plus value times _MaxDeltaX with y and z set to 0, scales the bar's x to the
	/// value, and fires the change event.
	/// </summary>
	public override float Value
	{
		get
		{
			return base.Value;
		}

		set
		{
			value = Mathf.Clamp01 (value);

			if (m_fValue != value)
			{
				m_fPrevValue = m_fValue;

				m_fValue = value;

				m_COTransform.localPosition = new Vector3 (m_vInitPos.x + m_fValue * _MaxDeltaX, 0.0f, 0.0f);

				if (_ValueBar)
				{
					_ValueBar.localScale = new Vector3 (m_fValue, 1.0f, 1.0f);
				}

				FireEventValueChanged ();
			}
		}
	}

	protected override void Awake()
	{
		base.Awake ();

		m_COTransform = transform;
		m_vInitPos = m_COTransform.localPosition;

		// Places the handle for the value the base class holds; the bar starts at full scale and
		// follows the value only from the first change on.
		m_COTransform.localPosition = new Vector3 (m_vInitPos.x + m_fValue * _MaxDeltaX, 0.0f, 0.0f);

		if (_ValueBar)
		{
			_ValueBar.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}

		IsSelected = false;
	}

	void Start()
	{
		_GUICamera = GUICamera.singleton._GUICamera;


		// Start runs after Awake, so these shared defaults fill gaps left in the inspector; the
		// component then stays disabled until a press.
		if (_AudioSource == null)
		{
			_AudioSource = DialogManager.singleton._DefaultAudioSource;
		}

		if (_SfxSwicthGamePadFocus == null)
		{
			_SfxSwicthGamePadFocus = DialogManager.singleton._DefaultSfxOnSwitchGamePadFocus;
		}

		this.enabled = false;
	}

	public override bool	EvBtnDown	(	Ray					coRay,
											int					nID,
											Vector3				vPos,
											Camera				coCamera,
											Action<TDialogComponent, int, Camera>	performAction	)
	{
		bool	IsSuccess	= base.EvBtnDown (coRay, nID, vPos, coCamera, performAction);

		if (IsSuccess)
		{
			this.enabled	= true;
			// Both positions start at the press point, so the first Update measures zero movement.
			m_vTouchCurrentPos	= vPos;
			m_vTouchPrevPos		= vPos;

			PlayAudio (_SfxTouchDown);
		}

		return IsSuccess;
	}

	public override bool	EvBtnUp		(	Ray					coRay,
											int					nID,
											Vector3				vPos,
											Camera				coCamera,
											Action<TDialogComponent, int, Camera>	performAction	)
	{
		bool	IsSuccess	= base.EvBtnUp (coRay, nID, vPos, coCamera, performAction);

		if (IsSuccess)
		{
			// Disabling stops Update and so ends drag tracking.
			this.enabled	= false;

			PlayAudio (_SfxTouchUp);

			if (EventBtnUp != null)
			{
				EventBtnUp ();
			}
		}

		return IsSuccess;
	}

	public override bool	EvBtnClick		(	int					nID,
												Vector3				vPos,
												Camera				coCamera,
												Action<TDialogComponent, int, Camera>	performAction	)
	{
		bool	IsSuccess	= base.EvBtnClick (nID, vPos, coCamera, performAction);
		
		if (IsSuccess)
		{
			PlayAudio (_SfxClick);

			if (EventBtnClick != null)
			{
				EventBtnClick ();
			}
		}

		return IsSuccess;
	}

	/// <summary>
	/// Each frame, the pointer's screen movement since the last frame is converted to world units
	/// and added to the handle's local x. Example with initial x 2, _MaxDeltaX 10, the handle at 5
	/// and a 1.5 unit drag: 6.5 minus 2 gives 4.5, so Value becomes 0.45.
	/// </summary>
	void Update()
	{
		m_vTouchCurrentPos	= GameInput.GetPosition (m_nTouchID);

		Ray		coRay	= _GUICamera.ScreenPointToRay (m_vTouchCurrentPos);

		// At either end, a drag counts only while the pointer ray still hits the collider; between
		// the ends it always counts.
		if (m_fValue == 0.0f || m_fValue == 1.0f)
		{
			RaycastHit	coHit;


			if (_Collider.Raycast (coRay, out coHit, Mathf.Infinity))
			{
				Vector3	vDeltaPos					= _GUICamera.ScreenToWorldPoint (m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint (m_vTouchPrevPos);
				float	fCurrent					= m_COTransform.localPosition.x + vDeltaPos.x;
				float	fX							= Mathf.Clamp (fCurrent - m_vInitPos.x, 0.0f, _MaxDeltaX);

				Value								= fX / _MaxDeltaX;
			}
		}
		else
		{
			Vector3	vDeltaPos					= _GUICamera.ScreenToWorldPoint (m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint (m_vTouchPrevPos);
			float	fCurrent					= m_COTransform.localPosition.x + vDeltaPos.x;
			float	fX							= Mathf.Clamp (fCurrent - m_vInitPos.x, 0.0f, _MaxDeltaX);

			Value								= fX / _MaxDeltaX;
		}	

		// The next frame measures its delta from here.
		m_vTouchPrevPos	= m_vTouchCurrentPos;
	}

	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		switch (eButton)
		{
		case GamePad.EGamePadButton.DPadLeft:
		case GamePad.EGamePadButton.ButtonL1:
			PlayAudio (_SfxSwicthGamePadFocus);
			// EventBtnUp fires after every step, even when clamping leaves Value unchanged.
			Value	-= _GamePadDeltaValue;

			if (EventBtnUp != null)
			{
				EventBtnUp ();
			}
			break;

		case GamePad.EGamePadButton.DPadRight:
		case GamePad.EGamePadButton.ButtonR1:
			PlayAudio (_SfxSwicthGamePadFocus);
			Value	+= _GamePadDeltaValue;

			if (EventBtnUp != null)
			{
				EventBtnUp ();
			}
			break;

		case GamePad.EGamePadButton.DPadUp:
			// Up and down hand focus to the components set in _PadData.
			SetNextComponent (_PadData._OnPressedUp);
			break;

		case GamePad.EGamePadButton.DPadDown:
			SetNextComponent (_PadData._OnPressedDown);
			break;
		}
	}

	public override void	PlaySwitchGamePadFocus	()
	{
		PlayAudio (_SfxSwicthGamePadFocus);
	}

	void PlayAudio (AudioClip clip)
	{
		// Skips when the source or the clip is missing; volume is the slider's level times the
		// global one, so 0.5 and 0.8 play at 0.4.
		if (_AudioSource && clip)
		{
			_AudioSource.clip	= clip;
			_AudioSource.volume	= _SfxVolume * GameSettings.SfxVolume;
			_AudioSource.pitch	= UnityEngine.Random.Range (_MinMaxPitch.x, _MinMaxPitch.y);
			_AudioSource.Play ();
		}
	}
}
