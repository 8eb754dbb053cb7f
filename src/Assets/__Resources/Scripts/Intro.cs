/*
 * Marks the stage as the intro while alive and relays animation events as static events for other
 * scripts. When StageIntro reports game over, it stops listening, plays the fade-out state and
 * activates _Activate.
 */
using UnityEngine;
using System;

public class Intro : MonoBehaviour
{
	public static event Action EventIntroStarted;
	public static event Action EventIntroFlightFinished;
	public static event Action EventIntroFlyInto;

	public Animator _FadeAnimator;
	public GameObject _Activate;

	void Awake()
	{
		Stage._IntroStage = true;
		GameInput.EventBtnBackPressed += EvBtnBackPressed;
	}

	void Start()
	{
		StageIntro.EventIntroGameOver += EvGameOver;
	}

	void OnDestroy()
	{
		StageIntro.EventIntroGameOver -= EvGameOver;
		GameInput.EventBtnBackPressed -= EvBtnBackPressed;
		Stage._IntroStage = false;
	}

	void EvGameOver()
	{
		// Removing the handlers here stops a second game over from replaying the fade; removing
		// them again in OnDestroy has no effect.
		StageIntro.EventIntroGameOver -= EvGameOver;
		GameInput.EventBtnBackPressed -= EvBtnBackPressed;

		_FadeAnimator.Play( "Intro_fadeout" );
		_Activate.SetActive( true );
	}

	private void onIntroStarted() //called by animation
	{
		if( EventIntroStarted != null )
			EventIntroStarted();
	}

	private void onIntroFlyInto()
	{
		if( EventIntroFlyInto != null )
			EventIntroFlyInto();
	}
	
	private void onIntroFinished() //called by animation
	{
		if( EventIntroFlightFinished != null )
			EventIntroFlightFinished();

		// The Animator is switched off after the flight, so it no longer drives this object.
		var animComp = GetComponent<Animator>();
		animComp.enabled = false;
	}

	void EvBtnBackPressed()
	{
	}
}
