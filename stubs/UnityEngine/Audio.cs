// Stands in for the Unity engine: AudioClip, AudioListener and AudioSource (nothing is heard; what plays is timed).
using System;

namespace UnityEngine
{
	// A clip made without data (the sound files are not here) lasts one second, so that waiting on it runs.
	public sealed class AudioClip : Object
	{
		public float length
		{
			get { return 1f; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_fVolume = 1f;

		public static float volume
		{
			get { return s_fVolume; }
			set { s_fVolume = Mathf.Clamp01(value); }
		}

		internal static void Reset()
		{
			s_fVolume = 1f;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_fVolume = 1f;
		float m_fPitch = 1f;
		bool m_bLoop;
		bool m_bPlayOnAwake = true;

		// Playback: the clip position when the source last started or paused, and the game time since then.
		bool m_bPlaying;
		bool m_bPaused;
		float m_fStartPosition;
		float m_fStartTime;
		float m_fOneShotEnd = float.NegativeInfinity;

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (!ReferenceEquals(m_Clip, value))
				{
					m_Clip = value;
					m_bPlaying = false;
					m_bPaused = false;
					m_fStartPosition = 0f;
				}
			}
		}

		public float volume
		{
			get { return m_fVolume; }
			set { m_fVolume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_fPitch; }
			set
			{
				// The time played so far stays counted at the old pitch.
				m_fStartPosition = ClipPosition();
				m_fStartTime = Time.time;
				m_fPitch = Mathf.Clamp(value, -3f, 3f);
			}
		}

		public bool loop
		{
			get { return m_bLoop; }
			set { m_bLoop = value; }
		}

		public bool playOnAwake
		{
			get { return m_bPlayOnAwake; }
			set { m_bPlayOnAwake = value; }
		}

		// True from Play until Stop or Pause, or until a clip that does not loop has played to its end.
		public bool isPlaying
		{
			get
			{
				if (!IsRunning())
				{
					return false;
				}
				if (Time.time < m_fOneShotEnd)
				{
					return true;
				}
				return m_bPlaying && !m_bPaused && (m_bLoop || ClipPosition() < ClipLength());
			}
		}

		// Position in the clip, in seconds.
		public float time
		{
			get
			{
				float fPosition = ClipPosition();
				float fLength = ClipLength();
				if (m_bLoop)
				{
					return fLength > 0f ? fPosition % fLength : 0f;
				}
				return Math.Min(fPosition, fLength);
			}
			set
			{
				m_fStartPosition = Mathf.Clamp(value, 0f, ClipLength());
				m_fStartTime = Time.time;
			}
		}

		public void Play()
		{
			if (m_Clip == null)
			{
				return;
			}
			if (!IsRunning())
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (!m_bPaused)
			{
				m_fStartPosition = 0f;
			}
			m_fStartTime = Time.time;
			m_bPlaying = true;
			m_bPaused = false;
		}

		public void Pause()
		{
			if (m_bPlaying && !m_bPaused)
			{
				m_fStartPosition = ClipPosition();
				m_bPaused = true;
			}
		}

		public void Stop()
		{
			m_bPlaying = false;
			m_bPaused = false;
			m_fStartPosition = 0f;
			m_fOneShotEnd = float.NegativeInfinity;
		}

		// The one-shot leaves clip and position alone; the source counts as playing until it ends.
		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null || !IsRunning())
			{
				return;
			}
			float fEnd = Time.time + clip.length / Math.Max(Math.Abs(m_fPitch), 0.01f);
			m_fOneShotEnd = Math.Max(m_fOneShotEnd, fEnd);
		}

		// The engine starts a source that plays on awake when it wakes or is enabled again.
		void OnEnable()
		{
			if (m_bPlayOnAwake && m_Clip != null && !isPlaying)
			{
				Play();
			}
		}

		void OnDisable()
		{
			Stop();
		}

		bool IsRunning()
		{
			return enabled && gameObject != null && gameObject.activeInHierarchy;
		}

		float ClipLength()
		{
			return m_Clip != null ? m_Clip.length : 0f;
		}

		float ClipPosition()
		{
			if (!m_bPlaying || m_bPaused)
			{
				return m_fStartPosition;
			}
			// The position follows game time (Time.time), unlike Unity, whose sources play on the
			// audio clock whatever Time.timeScale is.
			float fElapsed = Math.Max(0f, Time.time - m_fStartTime) * Math.Abs(m_fPitch);
			return m_fStartPosition + fElapsed;
		}
	}
}
