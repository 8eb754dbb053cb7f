/*
 * Plays the object's default animation each time the stage raises its game start event.
 */
using UnityEngine;

public class StageLight : MonoBehaviour 
{
	void Awake()
	{
		Stage.EventStartGame += EvStartStage;
	}
	
	void OnDestroy()
	{
		Stage.EventStartGame -= EvStartStage;
	}
	
	private void EvStartStage()
	{
		animation.Play();
	}
}
