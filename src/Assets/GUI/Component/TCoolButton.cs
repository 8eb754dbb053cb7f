/*
 * Lays out a horizontal strip of MovingMenuButton children around one focused button and animates
 * focus moving left or right under gamepad control. Init clears the list, AddButton appends
 * children in display order, and SetFoucus or Select picks the focused button by GameObject name.
 * MoveToNextButton and MoveToPrevButton seed m_vStartPos and m_fTimer and enable the component.
 * Update then eases the focused button toward local zero along _AnimMoveButton and calls
 * AlignToSelected to grow it and lay its neighbours out on both sides. A held d-pad direction
 * repeats the move after _TimeToStartSpeedUp, then every _TimeBtwSpeedUp.
 */
using UnityEngine;
using System.Collections.Generic;

public class TButtonsMover : TDialogComponent
{
	public class ButtonData
	{
		public Transform _Root;
		public MovingMenuButton _Component;
		
		public ButtonData(Transform coButton)
		{
			_Root = coButton;
			_Component = _Root.GetComponent<MovingMenuButton>();
		}
		
		public Vector3 LocalPosition { get{return _Root.localPosition;} set{_Root.localPosition = value;} }
		public Vector3 GlobalPosition { get{return _Root.position;} set{_Root.position = value;} }
		
		public string Name { get{return _Root.name;} }
		public bool Selected { set{_Component.IsSelected = value;} }
		public bool Enabled { get{return _Component.Enabled;} set{_Component.Enabled = value;} }
		
		public void SetVisible(bool bVisible)
		{
			_Component.SetVisible(bVisible);
			_Component.SetWidth(bVisible ? 1.0f : 0.0f);
		}
		
		public void SetWidth(float fPercent)
		{
			fPercent = Mathf.Clamp01(fPercent);
			_Component.SetWidth(fPercent);
		}
		
		public float GetWidth()
		{
			return _Component.GetWidth();
		}
		
		public float GetWidthPercent()
		{
			return Mathf.Clamp01(_Component.GetWidthPercent());
		}
	}
	
	public AnimationCurve _AnimMoveButton;
	public AudioClip _SfxSwitchItem;
	
	/// <summary>
	/// The direction currently held. None stops auto-repeat and lets Update switch the component
	/// off once the move animation ends.
	/// </summary>
	private GamePad.EGamePadButton m_eLastGamePadPressed = GamePad.EGamePadButton.None;
	/// <summary>
	/// Time the direction has been held before repeating starts; m_fTimerSpeedUp then accumulates
	/// the time between repeats.
	/// </summary>
	private float m_fTimerToSpeedUp = 0.0f;
	private float m_fTimerSpeedUp = 0.0f;
	
	public float _ButtonWidth = 10.0f;
	public float _MoveTime = 0.5f;
	public float _TimeToStartSpeedUp = 0.5f;
	public float _TimeBtwSpeedUp = 0.25f;
	
	private bool m_bEnabled = true;
	private int m_nPrevSelectedButtonIndex = -1;
	private int m_nSelectedButtonIndex = -1;
	
	private Vector3 m_vMinWorldPos = Vector3.zero;
	private Vector3 m_vMaxWorldPos = Vector3.one;
	
	/// <summary>
	/// Elapsed time of the focus move; a value equal to _MoveTime means the move has finished.
	/// </summary>
	private float m_fTimer = 0.0f;
	private Vector3 m_vStartPos;
	
	private List<ButtonData> m_vButtons = new List<ButtonData>();
	private ButtonData m_SelectedButton = null;
	private ButtonData m_PrevSelectedButton = null;
	private Transform _Root;
	private AudioSource m_COAudioSource;
	
	public event System.Action<Transform> EventComponentUnselected;
	public event System.Action<Transform> EventComponentSelected;
	
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;
		}
	}
	public ButtonData SelectedButton
	{
		get{
			return m_SelectedButton;
		}
	}
	
	public override bool Enabled
	{
		get{return m_bEnabled;}
		set{m_bEnabled = value;}
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		// Starts disabled so that Update runs only while a move is animating or a direction is
		// held.
		enabled = false;
		_Root = transform;
		m_COAudioSource = audio;
	}
	
	void Update ()
	{
		if (m_fTimer < _MoveTime)
		{
			m_fTimer += Time.unscaledDeltaTime;
			if (m_fTimer >= _MoveTime)
			{
				m_fTimer = _MoveTime;
				// At the end of a move the component stays enabled only if a direction is still
				// held, so repeating can continue.
				enabled = m_eLastGamePadPressed != GamePad.EGamePadButton.None;
			}
			
			float fPercent = _AnimMoveButton.Evaluate(m_fTimer / _MoveTime);
			// Eases the focused button from its start position to local zero, the centre of the
			// strip.
			m_SelectedButton.LocalPosition = Vector3.Lerp(m_vStartPos, Vector3.zero, fPercent);
			AlignToSelected(fPercent);
		}
		
		if(m_eLastGamePadPressed != GamePad.EGamePadButton.None)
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
					// Subtracting instead of zeroing keeps the leftover time, so repeats stay
					// evenly spaced when frame times vary.
					m_fTimerSpeedUp -= _TimeBtwSpeedUp;
					
					// Only left and right are ever stored here, so any other held value means
					// right.
					if(m_eLastGamePadPressed == GamePad.EGamePadButton.DPadLeft)
						MoveToPrevButton();
					else
						MoveToNextButton();
				}
			}
		}
	}
	
	public virtual void MoveToNextButton()
	{
		if (m_SelectedButton != null && m_nSelectedButtonIndex < m_vButtons.Count - 1)
		{
			// The animation resumes from the incoming button's current width. For example, a
			// button at x=12 with width percent 0.2 and _ButtonWidth 10 starts from x=14, and the
			// timer starts at 0.2 × 0.5 = 0.1 rather than 0.
			m_vStartPos = m_vButtons[m_nSelectedButtonIndex + 1].LocalPosition +
				new Vector3(_ButtonWidth * m_vButtons[m_nSelectedButtonIndex + 1].GetWidthPercent(), 0.0f, 0.0f);
			m_fTimer = _MoveTime * m_vButtons[m_nSelectedButtonIndex + 1].GetWidthPercent();

			Select(m_vButtons[m_nSelectedButtonIndex + 1].Name);
			
			PlayAudio(_SfxSwitchItem);
			enabled = true;
		}
	}
	
	public virtual void MoveToPrevButton()
	{
		if (m_SelectedButton != null && m_nSelectedButtonIndex > 0)
		{
			// Mirror of MoveToNextButton: the timer resumes at the incoming button's width
			// percent, and the start is shifted left by that width.
			m_fTimer = _MoveTime * m_vButtons[m_nSelectedButtonIndex - 1].GetWidthPercent();
			m_vStartPos = m_vButtons[m_nSelectedButtonIndex - 1].LocalPosition -
				new Vector3(_ButtonWidth * m_vButtons[m_nSelectedButtonIndex - 1].GetWidthPercent(), 0.0f, 0.0f);
			
			Select(m_vButtons[m_nSelectedButtonIndex - 1].Name);
			
			PlayAudio(_SfxSwitchItem);
			enabled = true;
		}
	}
	
	private void PlayAudio(AudioClip clip)
	{
		if(m_COAudioSource && clip)
		{
			m_COAudioSource.clip = clip;
			m_COAudioSource.Play();
		}
	}
	
	public virtual void Init(GUICamera coCamera)
	{
		// Init clears the button list, so it has to run before the buttons are added.
		coCamera.MinMaxWordlPos(ref m_vMinWorldPos, ref m_vMaxWorldPos);

		m_vButtons.Clear();
		m_SelectedButton = null;
		m_nSelectedButtonIndex = -1;
		
		m_PrevSelectedButton = null;
		m_nPrevSelectedButtonIndex = -1;

		m_vStartPos = Vector3.zero;
	}
	
	public void AddButton(Transform coButton)
	{
		// Reparenting makes each LocalPosition relative to the strip root, which the layout relies
		// on.
		if(coButton.parent != _Root)
			coButton.parent = _Root;
		
		m_vButtons.Add(new ButtonData(coButton));
	}
	
	public void RemoveButton(Transform coButton)
	{
		ButtonData	coBtn = null;
		
		// Searches from the end and stops at the first match, so if a transform was added twice,
		// only its last entry is removed.
		for (int i = m_vButtons.Count - 1; i >= 0; i--)
		{
			if (m_vButtons[i]._Root == coButton)
			{
				coBtn = m_vButtons[i];
				m_vButtons.RemoveAt(i);
				break;
			}
		}
		
		// When the focused button is removed, focus is dropped, and the move methods do nothing
		// until Select runs again.
		if (coBtn == m_SelectedButton)
			m_SelectedButton = null;
	}
	
	//
	//	Focus Handling
	//
	public void SetFoucus(string strButtonName)
	{
		// All buttons collapse to zero width first; the focused one then snaps to full width
		// without animating.
		for (int i = 0; i < m_vButtons.Count; ++i)
			m_vButtons[i].SetWidth(0.0f);
		
		// Resetting the index lets Select run again, and raise its events again, even when the
		// name is already focused.
		m_nSelectedButtonIndex = -1;
		Select(strButtonName);
		
		if (m_SelectedButton != null && m_nSelectedButtonIndex >= 0)
		{
			m_fTimer = _MoveTime;
			// A timer equal to _MoveTime gives a Lerp factor of 1, so the button snaps to zero and
			// Update has no move left to animate.
			m_SelectedButton.LocalPosition = Vector3.Lerp(m_vStartPos, Vector3.zero, m_fTimer / _MoveTime);
			m_SelectedButton.SetVisible(true);
			AlignToSelected(_AnimMoveButton.Evaluate(m_fTimer / _MoveTime));
		}
	}
	
	public ButtonData GetFocusBtn()
	{
		return m_SelectedButton;
	}
	
	public string GetFocusName()
	{
		return m_SelectedButton != null ? m_SelectedButton.Name : string.Empty;
	}
	
	public void Select(string strButtonName)
	{
		// The first button with a matching name wins. An unknown name, or the one already focused,
		// changes nothing and raises no events.
		int	nNewSelectedButtonIndex = -1;
		
		for(int i=0; i<m_vButtons.Count; ++i)
			if(m_vButtons[i]._Root.name == strButtonName)
			{
				nNewSelectedButtonIndex = i;
				break;
			}
		
		if(nNewSelectedButtonIndex >= 0 && nNewSelectedButtonIndex != m_nSelectedButtonIndex){
			if(m_SelectedButton != null)
            {
				// The previous button is remembered for AlignToSelected2, which shrinks it as the
				// new one grows.
				m_PrevSelectedButton = m_SelectedButton;
				m_SelectedButton.Selected = false;
				
				if(EventComponentUnselected != null)
					EventComponentUnselected(m_SelectedButton._Root);
			}
			
			m_SelectedButton = m_vButtons[nNewSelectedButtonIndex];
			
			m_nPrevSelectedButtonIndex = m_nSelectedButtonIndex;
			m_nSelectedButtonIndex = nNewSelectedButtonIndex;
			
			m_SelectedButton.Selected = true;
			
			if(EventComponentSelected != null)
				EventComponentSelected(m_SelectedButton._Root);
		}
	}
	
	//
	//	Scaling Buttons
	//
	
	public void AlignToSelected(float fPercent)
	{
        if (m_SelectedButton != null)
        {
			//Set width
			float	fXPercentDif = fPercent - m_SelectedButton.GetWidthPercent();
			m_SelectedButton.SetWidth(fPercent);
			for(int i=m_nSelectedButtonIndex+1; i<m_vButtons.Count; ++i)
				m_vButtons[i].SetWidth(m_vButtons[i].GetWidthPercent() - fXPercentDif);
			
			for(int i=m_nSelectedButtonIndex-1; i>=0; --i)
				m_vButtons[i].SetWidth(m_vButtons[i].GetWidthPercent() - fXPercentDif);
			
			//get start position
			for(int i=m_nSelectedButtonIndex+1; i<m_vButtons.Count; ++i)
				m_vButtons[i].LocalPosition =
					m_vButtons[i-1].LocalPosition
					+ new Vector3(m_vButtons[i-1].GetWidth()/2.0f+m_vButtons[i].GetWidth()/2.0f, 0.0f, 0.0f);
			
			for(int i=m_nSelectedButtonIndex-1; i>=0; --i)
				m_vButtons[i].LocalPosition =
					m_vButtons[i+1].LocalPosition
					- new Vector3(m_vButtons[i+1].GetWidth()/2.0f+m_vButtons[i].GetWidth()/2.0f, 0.0f, 0.0f);
        }
	}
	
	public void AlignToSelected2(float fPercent)
	{
        if (m_SelectedButton != null)
        {
			//Set width
			m_SelectedButton.SetWidth(fPercent);
			// Only the focused and previous buttons change width here, and their widths sum to 1;
			// all other buttons keep their widths and are only re-positioned.
			if(m_PrevSelectedButton != null)
				m_PrevSelectedButton.SetWidth(1.0f - fPercent);
			
			//get start position
			for(int i=m_nSelectedButtonIndex+1; i<m_vButtons.Count; ++i)
                m_vButtons[i].LocalPosition =
					m_vButtons[i-1].LocalPosition
					+ new Vector3(m_vButtons[i-1].GetWidth()/2.0f+m_vButtons[i].GetWidth()/2.0f, 0.0f, 0.0f);
			
			for(int i=m_nSelectedButtonIndex-1; i>=0; --i)
				m_vButtons[i].LocalPosition =
					m_vButtons[i+1].LocalPosition
					- new Vector3(m_vButtons[i+1].GetWidth()/2.0f+m_vButtons[i].GetWidth()/2.0f, 0.0f, 0.0f);
        }
	}
	
	private int GetButtonIndex(ButtonData cData)
	{
		return m_vButtons.IndexOf(cData);
	}
	
	//
	//	DIALOG COMPONENT
	//
	
	public override void EvGamePadButtonPressed (GamePad.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// m_bEnabled gates input and is separate from the MonoBehaviour enabled flag, which here
		// only controls whether Update runs.
		if(m_bEnabled)
		{
			if(eButton == GamePad.EGamePadButton.DPadLeft)
			{
				// The first step happens on the press itself; Update adds the repeats once the
				// button has been held long enough.
				MoveToPrevButton();
				m_eLastGamePadPressed = GamePad.EGamePadButton.DPadLeft;
				enabled = true;
			}
			else if(eButton == GamePad.EGamePadButton.DPadRight)
			{
				MoveToNextButton();
				m_eLastGamePadPressed = GamePad.EGamePadButton.DPadRight;
				enabled = true;
			}
			else if(eButton == GamePad.EGamePadButton.ButtonEnter)
				EvGamePadBtnDown(performAction);
			else if(m_SelectedButton != null)
				m_SelectedButton._Component.EvGamePadButtonPressed(eButton, performAction);
		}
	}
	
	public override void EvGamePadButtonReleased (GamePad.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
	{
		base.EvGamePadButtonReleased (eButton, performAction);
		
		if(eButton == GamePad.EGamePadButton.DPadLeft
		   || eButton == GamePad.EGamePadButton.DPadRight)
		{
			// Releasing resets both repeat timers, so the next hold waits the full delay again;
			// the component stays on only while a move is still animating.
			m_eLastGamePadPressed = GamePad.EGamePadButton.None;
			m_fTimerSpeedUp = 0.0f;
			m_fTimerToSpeedUp = 0.0f;
			
			enabled = m_fTimer < _MoveTime;
		}
		
		// Every release, including a d-pad release, is also passed on to the focused button.
		if(m_SelectedButton != null)
			m_SelectedButton._Component.EvGamePadButtonReleased(eButton, performAction);
	}
	
	public override void EvGamePadBtnDown (System.Action<TDialogComponent, int, Camera> performAction)
	{
		if(m_SelectedButton != null)
			m_SelectedButton._Component.EvGamePadBtnDown(performAction);
	}
}
