/*
 * Runs a countdown from _Seconds and shows it each frame as mm:ss text and as a shifting texture
 * offset on the progress ring. Two seconds after Start it shows _Info2, selects the speed-up
 * button and listens for gamepad input. A mouse click on that button, or a face, Enter or Back
 * button press, sets the time to zero at once. Reaching zero either way shows _Info3. Half a
 * second later the component stops listening, disables itself and raises EventCounterFinished.
 */
using System;
using System.Collections;
using UnityEngine;


public class TutorialDialogTimer : MonoBehaviour
{	
	public TextMesh _TextMesh;

	public GameObject _Info1;
	public GameObject _Info2;
	public GameObject _Info3;
	public Renderer _ProgressRing;

	public TButton _SpeedUpBtn;
	public GameObject _BlinkBtnSpeedUp;
	public float _Seconds = 15;
	public float _DelayEnableSpeedUpBlinkig = 2;

	/// <summary>
	/// Working copies of the inspector values, so the public fields keep their configured starting
	/// amounts.
	/// </summary>
	private float m_fSeconds;
	private float m_fDelayEnableSpeedUpBlinkig;

	public static event Action EventCounterFinished;
	public static event Action EventBtnSpeedUpPressed;

	void Awake()
	{
		m_fSeconds = _Seconds;
		m_fDelayEnableSpeedUpBlinkig = _DelayEnableSpeedUpBlinkig;
		_Info3.SetActive(false);
		_Info2.SetActive(false);
	}

	void OnDestroy()
	{
		GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
	}
	
	void Start()
	{
		StartCoroutine(DelaysShowSpeedUp(2.0f));
	}

	// Update is called once per frame
	void Update ()
	{
		if ( m_fSeconds > 0 )
		{
			m_fSeconds -= Time.deltaTime;

			if( m_fSeconds <= 0 )
			{
				m_fSeconds = 0;
				_Info1.SetActive(false);
				_Info2.SetActive(false);
				_Info3.SetActive(true);

				// m_fSeconds is now zero, so this branch and the rest of Update do not run again
				// after this frame.
				StartCoroutine(DelaysShowPressBack(0.5f));
			}

			// CeilToInt rounds the display up, so 14.2 seconds left shows as 00:15 and 00:00
			// appears only at zero.
			TimeSpan ts = new TimeSpan ( 0, 0, Mathf.CeilToInt ( m_fSeconds ) );
			
			_TextMesh.text = ts.Minutes.ToString ("D2") + ":" + ts.Seconds.ToString ("D2");
			// The offset runs from -0.5 at the start to 0.5 at zero, e.g. with _Seconds 15 and 7.5
			// left, 0.5 - 0.5 gives 0.
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2 (0.5f-(m_fSeconds/_Seconds), 0));

			CheckSpeedUpPressed ();
		}
	}

	IEnumerator DelaysShowSpeedUp(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		// Removing first keeps a second run of this coroutine from adding the handler twice.
		GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
		GameInput.EventGamePadButtonPressed += EventGamePadButtonPressed;
		_Info2.SetActive(true);
		_SpeedUpBtn.IsSelected = true;
	}

	IEnumerator DelaysShowPressBack(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
		_SpeedUpBtn.IsSelected = false;
		enabled = false;
		if ( EventCounterFinished != null) EventCounterFinished();
	}

	void CheckSpeedUpPressed()
	{
		// The blink delay only starts counting once _Info2 is visible, so the blink shows
		// _DelayEnableSpeedUpBlinkig seconds after the prompt appears.
		if(_Info2.activeSelf && m_fSeconds>0)
		{
			if (m_fDelayEnableSpeedUpBlinkig > 0) 
			{
				m_fDelayEnableSpeedUpBlinkig -= Time.deltaTime;

				if( m_fDelayEnableSpeedUpBlinkig <= 0 )
				{
					_BlinkBtnSpeedUp.SetActive(true);
				}
			}

			if(Input.GetMouseButtonDown(0))
			{
				Ray ray = GUICamera.singleton._GUICamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if(_SpeedUpBtn._Collider.Raycast(ray, out hit, Mathf.Infinity))
				{
					EvBtnSpeedUpPressed();
				}
			}
		}
	}

	void EvBtnSpeedUpPressed()
	{
		m_fSeconds = 0.0f;
		_Info1.SetActive(false);
		_Info2.SetActive(false);
		_Info3.SetActive(true);

		StartCoroutine(DelaysShowPressBack(0.5f));

		TimeSpan ts = new TimeSpan ( 0, 0, Mathf.CeilToInt ( m_fSeconds ) );
		
		_TextMesh.text = ts.Minutes.ToString ("D2") + ":" + ts.Seconds.ToString ("D2");
		_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2 (0.5f-(m_fSeconds/_Seconds), 0));

		if(EventBtnSpeedUpPressed!=null)
		{
			EventBtnSpeedUpPressed();
		}
		UpgradeManager.singleton.SpeedUpProduction("Shield");
	}


	private void EventGamePadButtonPressed ( GamePad.EGamePadButton ePadButton , int nGamePadId )
	{
		switch (ePadButton)
		{
		case GamePad.EGamePadButton.ButtonA:
		case GamePad.EGamePadButton.ButtonB:
		case GamePad.EGamePadButton.ButtonX:
		case GamePad.EGamePadButton.ButtonY:
		case GamePad.EGamePadButton.ButtonEnter:
		case GamePad.EGamePadButton.ButtonBack:
			// Once the count has already reached zero, further presses do nothing.
			if ( m_fSeconds <= 0 ) break;
			// The handler is removed before acting, so repeated presses cannot start the speed-up
			// twice.
			GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
			EvBtnSpeedUpPressed();
			break;
		}
	}
}
