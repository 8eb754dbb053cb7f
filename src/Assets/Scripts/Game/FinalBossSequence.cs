/*
 * Runs the final-boss intro as a forward-only state machine. Start fades the screen and locks
 * input, FlightIn hides the gameplay cameras and shows the cutscene, FlightOut moves the camera in
 * front of the boss wave and fades again, and BeginAction restores gameplay and activates the
 * wave. Each state schedules the next one through a delayed NextState coroutine. A skip press
 * during FlightIn jumps straight to FlightOut. Static events tell other listeners when the
 * sequence starts, when the flight begins and when it finishes.
 */
using System.Collections;
using UnityEngine;

public class FinalBossSequence : MonoBehaviour
{
	public GameObject _BossCutscene;
	public GameObject _NastyOwlWave;
	public GameObject _Water;
	public GameObject _BossClouds;

	public float _FadeTime = 2.0f;
	public float _FlightTime = 15f;
	public float _CameraOffset = 15f;
	public Vector2 _ThundersMinMaxDelay = new Vector2(0.1f, 10f);
	/// <summary>
	/// Starts as Idle, the lowest value, so the first SetState(Start) passes the forward-only
	/// check.
	/// </summary>
	private eMantisSequenceState m_State;

	// events
	public static event System.Action EventSequenceStarted;
	public static event System.Action EventSequenceFlightIn;
	public static event System.Action EventSequenceFinished;

	private void Awake()
	{
		// Kept hidden until SequenceBeginAction activates it.
		_NastyOwlWave.SetActive(false);
	}

	private void Start()
	{
		SetState(eMantisSequenceState.Start);
	}

	private void OnDestroy()
	{
		GameInput.EventSkipPressed -= EvSkipPressed;
	}

	/// <summary>
	/// The declaration order matters, because SetState compares these values and only moves
	/// forward.
	/// </summary>
	public enum eMantisSequenceState
	{
		Idle,
		Start,
		FlightIn,
		FlightOut,
		BeginAction
	}

	private IEnumerator NextState(float fDelay, eMantisSequenceState state)
	{
		yield return new WaitForSeconds(fDelay);
		SetState(state);
	}

	private void SetState(eMantisSequenceState state)
	{
		// Only later states are accepted, so a delayed NextState that fires after a skip is
		// ignored instead of running a stage twice. For example, the FlightOut call due after
		// _FlightTime is ignored when the skip has already reached FlightOut.
		if (m_State < state)
		{
			StopCoroutine("NextState");

			switch (state)
			{
				case eMantisSequenceState.Start:
					SequenceStart();
					StartCoroutine(NextState(_FadeTime, eMantisSequenceState.FlightIn));
					break;
				case eMantisSequenceState.FlightIn:
					SequenceFlightIn();
					StartCoroutine(NextState(_FlightTime, eMantisSequenceState.FlightOut));
					break;
				case eMantisSequenceState.FlightOut:
					SequenceFlightOut();
					StartCoroutine(NextState(_FadeTime, eMantisSequenceState.BeginAction));
					break;
				case eMantisSequenceState.BeginAction:
					SequenceBeginAction();
					break;
			}

			m_State = state;
		}
	}

	private void SequenceStart()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		TSingleton<FadeScreen>.singleton.SetFadeTime(_FadeTime);
		TSingleton<FadeScreen>.singleton.LockInput = true;
		GameInput.IsActive = false;
		// WaitForSeconds runs on scaled time, so a scale of zero here would stall every delayed
		// state change.
		Time.timeScale = 1.0f;
		TSingleton<MusicManager>.singleton.FadeOut(_FadeTime);
		TSingleton<FadeScreen>.singleton.Visible = true;
		TSingleton<DialogManager>.singleton.gameObject.SetActive(false);

		if (EventSequenceStarted != null)
		{
			EventSequenceStarted();
		}
	}

	private void SequenceFlightIn()
	{
		TSingleton<GUICamera>.singleton.ShowVignette(false);
		GameCamera.singleton.EnableCameras(false, false);
		TSingleton<FadeScreen>.singleton.Visible = false;
		_BossCutscene.SetActive(true);
		_Water.SetActive(false);
		if (TSingleton<CardsManager>.singleton)
		{
			TSingleton<CardsManager>.singleton.ShowCard(false);
		}

		// Skip is listened for only during the flight; SequenceFlightOut and OnDestroy remove the
		// handler.
		GameInput.EventSkipPressed += EvSkipPressed;

		if (EventSequenceFlightIn != null)
		{
			EventSequenceFlightIn();
		}
	}

	private void SequenceFlightOut()
	{
		GameInput.EventSkipPressed -= EvSkipPressed;

		Vector3 pos = GameCamera.singleton.Position;
		// Puts the camera _CameraOffset units before the wave along z. For example, a wave at
		// z=100 with an offset of 15 gives z=85.
		pos.z = _NastyOwlWave.transform.position.z - _CameraOffset;
		GameCamera.singleton.Position = pos;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	private void SequenceBeginAction()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		if (TSingleton<CardsManager>.singleton)
		{
			TSingleton<CardsManager>.singleton.ShowCard(true);
		}
		TSingleton<CameraFX>.singleton.EnableThunders(_ThundersMinMaxDelay);
		TSingleton<GUICamera>.singleton.ShowVignette(true);
		TSingleton<DialogManager>.singleton.gameObject.SetActive(true);
		GameCamera.singleton.EnableCameras(true, false);
		TSingleton<FadeScreen>.singleton.LockInput = false;
		TSingleton<FadeScreen>.singleton.Visible = false;
		_BossCutscene.SetActive(false);
		_NastyOwlWave.SetActive(true);
		TSingleton<MusicManager>.singleton.TurnOnBossTheme(0f);
		GameInput.IsActive = true;
		_BossClouds.SetActive(true);

		enabled = false;

		if (EventSequenceFinished != null)
		{
			EventSequenceFinished();
		}
	}

	private void EvSkipPressed(bool bMouseKey)
	{
		// A skip acts only in FlightIn. The helper gets _FadeTime, the same length as the fade
		// that FlightOut starts.
		if (m_State == eMantisSequenceState.FlightIn)
		{
			SetState(eMantisSequenceState.FlightOut);
			CutsceneSkipHelper helper = _BossCutscene.GetComponent<CutsceneSkipHelper>();
			if (helper)
			{
				helper.Skip(_FadeTime);
			}
		}
	}
}
