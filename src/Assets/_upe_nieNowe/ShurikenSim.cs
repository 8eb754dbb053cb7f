/*
 * Debug controls for stepping a particle system: Space toggles a per-instance GUI row with time
 * readout, Play/Pause, a single-step button and Stop, and the system can pause itself once at
 * _AutoPauseTime.
 */
using UnityEngine;

public class ShurikenSim : MonoBehaviour
{

	public static int	SimCounter;
	public float		_DurationOverride;
	public float		_AutoPauseTime;

	private ParticleSystem	m_ParticleSystem;
	private int				m_nSimCounter;
	private bool			m_ShowControls;
	private bool			m_PauseNextFrame;
	private bool			m_InitialPause;

	// Use this for initialization
	void Awake()
	{
		m_ParticleSystem = GetComponent<ParticleSystem>();
		// The static counter, raised in Awake order, gives each instance its own row 32 px below
		// the previous one.
		m_nSimCounter = SimCounter;
		++SimCounter;
		m_InitialPause = true;
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			m_ShowControls = !m_ShowControls;
		}

		// Auto-pause happens once; a time of 0 disables it.
		if (m_InitialPause && _AutoPauseTime != 0f &&
		    m_ParticleSystem.time >= _AutoPauseTime)
		{
			m_ParticleSystem.Pause();
			m_InitialPause = false;
		}
	}

	void OnGUI()
	{
		if (m_ShowControls)
		{
			if (m_PauseNextFrame)
			{
				m_ParticleSystem.Pause();
				m_PauseNextFrame = false;
			}


			GUILayout.BeginArea(new Rect(32, 32 + m_nSimCounter * 32, Screen.width - 64, 64));
			GUILayout.BeginHorizontal();
			GUILayout.Label(gameObject.name + "\ntime: " + m_ParticleSystem.time.ToString("0.00"),
			                GUILayout.Width(128));
			if (m_ParticleSystem.isPlaying)
			{
				if (GUILayout.Button("Pause", GUILayout.Height(32), GUILayout.Width(96)))
				{
					m_ParticleSystem.Pause();
				}
			}
			else
			{
				if (GUILayout.Button("Play", GUILayout.Height(32), GUILayout.Width(96)))
				{
					m_ParticleSystem.Play();
				}
			}
			
			if (GUILayout.Button(">>", GUILayout.Height(32), GUILayout.Width(48)))
			{
				// Single step: plays now and pauses again at the next OnGUI call while controls
				// are shown.
				m_PauseNextFrame = true;
				m_ParticleSystem.Play();
			}
			
			if (GUILayout.Button("Stop", GUILayout.Height(32), GUILayout.Width(96)))
			{
				// Clearing and zeroing time make the next Play start from the beginning.
				m_ParticleSystem.Stop();
				m_ParticleSystem.Clear();
				m_ParticleSystem.time = 0;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
}
