/*
 * Restarts the laser sequence whenever Loop runs, until the stage's game-over event fires. The
 * handler is removed on destroy.
 */
using UnityEngine;

public class ArachnotronLaserStopper : MonoBehaviour
{
	public IDT_FxSequencer _LaserSequence;

	private bool m_GameOver;

	private void Start()
	{
		Stage.EventGameOver += EvGameOver;
	}

	private void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
	}

	private void Loop()
	{
		if (!m_GameOver)
		{
			_LaserSequence.ResetSequence();
		}
	}

	private void EvGameOver()
	{
		m_GameOver = true;
	}
}
