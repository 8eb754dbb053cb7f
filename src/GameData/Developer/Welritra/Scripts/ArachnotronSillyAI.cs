/*
 * Turns the upper body toward the player on two of every three FireLaser calls.
 */
using UnityEngine;

public class ArachnotronSillyAI : MonoBehaviour
{
	private int m_nShotNumber;

	private Transform m_CoTransform;

	private Animation m_CoAnimation;

	private void Start()
	{
		m_CoTransform = base.GetComponent<Transform>();
		m_CoAnimation = base.GetComponent<Animation>();
	}

	public void FireLaser()
	{
		// The counter cycles 0→1→2→0, and the first call of each cycle only advances it.
		if (m_nShotNumber == 0)
		{
			m_nShotNumber++;
			return;
		}
		if (m_nShotNumber == 1)
		{
			// A positive gap means the player is at smaller x and picks clip _1. A zero or
			// negative gap picks _2.
			float num = m_CoTransform.position.x - Player.singleton.Position.x;
			if (num > 0f)
			{
				m_CoAnimation.Play("AX_UpBodyRot_1");
			}
			else
			{
				m_CoAnimation.Play("AX_UpBodyRot_2");
			}
			m_nShotNumber++;
			return;
		}
		float num2 = m_CoTransform.position.x - Player.singleton.Position.x;
		if (num2 > 0f)
		{
			m_CoAnimation.Play("AX_UpBodyRot_1");
		}
		else
		{
			m_CoAnimation.Play("AX_UpBodyRot_2");
		}
		m_nShotNumber = 0;
	}
}
