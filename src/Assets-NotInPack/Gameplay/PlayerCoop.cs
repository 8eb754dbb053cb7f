/*
 * Second player in co-op: it registers itself as Player.secondPlayer, then either joins the first
 * player's fly-in or enters at x = 2 with a delayed start under invincibility.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCoop : Player
{
	private bool m_bWeaponsInitialized;

	protected override void Awake()
	{
		Player.secondPlayer = this;
		Init();

		if (Player.singleton.FlyingState == Player.EState.FLYING_INTO
		    && !TSingleton<Stage>.singleton.isStarted())
		{
			FlyingState = Player.EState.FLYING_INTO;
		}
		else
		{
			Vector3 vPosition = Position;
			vPosition.x = 2.0f;
			vPosition.y = 0.0f;
			m_COTransform.position = vPosition;
			FlyingState = Player.EState.COOP_FLYING_INTO;
			StartCoroutine(DelayedStart());
			EnableInvincibilty();
		}
	}

	protected override void InitWeaponsAndShield()
	{
		base.InitWeaponsAndShield();
		m_bWeaponsInitialized = true;
	}

	IEnumerator DelayedStart()
	{
		yield return new WaitForSeconds(0.5f);
		EvStartGame();
		yield return new WaitForSeconds(1.5f);
		DisableInvincibilty();
	}

	protected override void EvStartGame()
	{
		// DelayedStart and this method loop until InitWeaponsAndShield sets the flag: each retry
		// waits 0.5 s, so base start runs only once weapons are set up.
		if (m_bWeaponsInitialized)
		{
			base.EvStartGame();
		}
		else
		{
			StartCoroutine(DelayedStart());
		}
	}
}
