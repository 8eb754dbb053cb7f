/*
 * Switches a laser on or off as a whole. The setter stores the flag, then toggles emission,
 * playback and colliders of every child, inactive ones included. The flag starts true, but nothing
 * is applied until it is set.
 */
using UnityEngine;

public class ParticleLaser : MonoBehaviour
{
	private bool m_bLaserEnabled = true;

	public bool LaserEnabled
	{
		get { return m_bLaserEnabled; }
		set
		{
			m_bLaserEnabled = value;

			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
			for (int i = 0; i < particles.Length; ++i)
			{
				particles[i].enableEmission = value;
				if (value)
					particles[i].Play();
				else
					particles[i].Stop();
			}

			Collider[] colliders = GetComponentsInChildren<Collider>(true);
			for (int i = 0; i < colliders.Length; ++i)
			{
				colliders[i].enabled = value;
			}
		}
	}
}
