/*
 * The vertical counterpart of the horizontal slider: a 0..1 value moves the handle up to
 * _MaxDeltaY along local y and scales a bar's y to match. A touch press enables the component so
 * Update follows the pointer, and a release disables it. Gamepad buttons step the value or move
 * focus. Sounds play through this object's own audio source when one is attached, with no volume
 * or pitch handling.
 */
using UnityEngine;
using System;

public class SliderVertical : TSlider
{
	public	Camera			_GUICamera;
	/// <summary>
	/// Local y travel from value 0 to value 1; it is also the divisor in Update, so it must not be
	/// zero.
	/// </summary>
	public	float			_MaxDeltaY	= 10.0f;

	public	Transform		_ValueBar;
	
	public	AudioClip		_SfxTouchDown;
	public	AudioClip		_SfxTouchUp;
	public	AudioClip		_SfxClick;
	
	protected	Vector3		m_vTouchCurrentPos;
	protected	Vector3		m_vTouchPrevPos;

	/// <summary>
	/// Captured in Awake; value 0 sits at this y.
	/// </summary>
	Vector3	m_vInitPos;
	Transform	m_COTransform;

	public	float			_GamePadDeltaValue = 0.1f;

	public event Action EventBtnUp;
	public event Action EventBtnClick;

	/// <summary>
	/// Clamps to 0..1 and acts only on a real change. It stores the previous value, moves the
	/// handle to initial y plus value times _MaxDeltaY with x and z set to 0, scales the bar's y,
	/// and fires the change event.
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

				m_COTransform.localPosition = new Vector3 (0.0f, m_vInitPos.y + m_fValue * _MaxDeltaY, 0.0f);

				if (_ValueBar)
				{
					_ValueBar.localScale = new Vector3 (1.0f, m_fValue, 1.0f);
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
		
		// The bar starts at full scale and follows the value only after the first change.
		m_COTransform.localPosition = new Vector3 (0.0f, m_vInitPos.y + m_fValue * _MaxDeltaY, 0.0f);

		if (_ValueBar)
		{
			_ValueBar.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}

		IsSelected = false;
	}

	void Start()
	{
		// Replaces any inspector camera with the shared GUI camera, then waits disabled for a
		// press.
		_GUICamera = GUICamera.singleton._GUICamera;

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
			// Equal positions make the first frame's delta zero.
			m_vTouchCurrentPos	= vPos;
			m_vTouchPrevPos		= vPos;

			// Uses the component's audio property, so a sound plays only if an AudioSource is on
			// this object.
			if (audio && _SfxTouchDown)
			{
				audio.clip	= _SfxTouchDown;
				audio.Play ();
			}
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

			if (audio && _SfxTouchUp)
			{
				audio.clip	= _SfxTouchUp;
				audio.Play ();
			}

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
			if (audio && _SfxClick)
			{
				audio.clip	= _SfxClick;
				audio.Play ();
			}

			if (EventBtnClick != null)
			{
				EventBtnClick ();
			}
		}

		return IsSuccess;
	}

	/// <summary>
	/// Converts the pointer's screen movement since the last frame into world units and adds its y
	/// to the handle. Example with initial y 0, _MaxDeltaY 10, the handle at 3 and a 2 unit upward
	/// drag: the handle reaches 5, so Value becomes 0.5.
	/// </summary>
	void Update()
	{
		m_vTouchCurrentPos	= GameInput.GetPosition (m_nTouchID);

		Ray		coRay	= _GUICamera.ScreenPointToRay (m_vTouchCurrentPos);

		// At either end, a drag counts only while the pointer ray still hits the collider.
		if (m_fValue == 0.0f || m_fValue == 1.0f)
		{
			RaycastHit	coHit;
			
			
			if (_Collider.Raycast (coRay, out coHit, Mathf.Infinity))
			{
				Vector3	vDeltaPos					= _GUICamera.ScreenToWorldPoint (m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint (m_vTouchPrevPos);
				float	fCurrent					= m_COTransform.localPosition.y + vDeltaPos.y;
				float	fY							= Mathf.Clamp (fCurrent - m_vInitPos.y, 0.0f, _MaxDeltaY);
				
				Value								= fY / _MaxDeltaY;
			}
		}
		else
		{
			Vector3	vDeltaPos					= _GUICamera.ScreenToWorldPoint (m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint (m_vTouchPrevPos);
			float	fCurrent					= m_COTransform.localPosition.y + vDeltaPos.y;
			float	fY							= Mathf.Clamp (fCurrent - m_vInitPos.y, 0.0f, _MaxDeltaY);
			
			Value								= fY / _MaxDeltaY;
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
			// Left and right step by _GamePadDeltaValue and fire EventBtnUp on each press, even
			// when clamping leaves Value unchanged; no sound plays here.
			Value	-= _GamePadDeltaValue;

			if (EventBtnUp != null)
			{
				EventBtnUp ();
			}
			break;

		case GamePad.EGamePadButton.DPadRight:
		case GamePad.EGamePadButton.ButtonR1:
			Value	+= _GamePadDeltaValue;

			if (EventBtnUp != null)
			{
				EventBtnUp ();
			}
			break;

		case GamePad.EGamePadButton.DPadUp:
			// Up and down move focus to the neighbours set in _PadData.
			SetNextComponent (_PadData._OnPressedUp);
			break;
			
		case GamePad.EGamePadButton.DPadDown:
			SetNextComponent (_PadData._OnPressedDown);
			break;
		}
	}
}
