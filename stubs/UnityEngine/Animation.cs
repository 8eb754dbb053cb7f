// Stands in for the Unity engine: Animation, AnimationClip, AnimationState and Animator (no pose is animated; what plays is timed).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	// A clip made without data (the animation files are not here) lasts one second, so that waiting on it runs.
	public sealed class AnimationClip : Object
	{
		public float length
		{
			get { return 1f; }
		}
	}

	// One clip of an Animation: its time runs with the game time while it is enabled.
	public sealed class AnimationState
	{
		AnimationClip m_Clip;
		string m_strName;
		bool m_bEnabled;
		float m_fSpeed = 1f;

		// The time when the state was last enabled or changed, and the game time then.
		float m_fBaseTime;
		float m_fBaseGameTime;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_Clip = clip;
			m_strName = name;
		}

		public string name
		{
			get { return m_strName; }
		}

		public float length
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		public bool enabled
		{
			get
			{
				Settle();
				return m_bEnabled;
			}
			set
			{
				Settle();
				if (m_bEnabled != value)
				{
					Rebase(CurrentTime());
					m_bEnabled = value;
				}
			}
		}

		public float time
		{
			get
			{
				Settle();
				return CurrentTime();
			}
			set
			{
				Rebase(value);
			}
		}

		public float normalizedTime
		{
			get
			{
				float fLength = length;
				return fLength > 0f ? time / fLength : 0f;
			}
			set
			{
				time = value * length;
			}
		}

		public float speed
		{
			get { return m_fSpeed; }
			set
			{
				Settle();
				Rebase(CurrentTime());
				m_fSpeed = value;
			}
		}

		public float normalizedSpeed
		{
			get
			{
				float fLength = length;
				return fLength > 0f ? m_fSpeed / fLength : 0f;
			}
			set
			{
				speed = value * length;
			}
		}

		internal void Play()
		{
			Settle();
			Rebase(CurrentTime());
			m_bEnabled = true;
		}

		// Stopping rewinds, as the engine does.
		internal void Stop()
		{
			m_bEnabled = false;
			Rebase(0f);
		}

		void Rebase(float fTime)
		{
			m_fBaseTime = fTime;
			m_fBaseGameTime = Time.time;
		}

		float CurrentTime()
		{
			if (!m_bEnabled)
			{
				return m_fBaseTime;
			}
			return m_fBaseTime + (Time.time - m_fBaseGameTime) * m_fSpeed;
		}

		// The clips' wrap modes are in the art, which is not here: a clip plays once, and rewinds when it runs past either end.
		void Settle()
		{
			if (!m_bEnabled)
			{
				return;
			}
			float fTime = CurrentTime();
			float fLength = length;
			if ((m_fSpeed > 0f && fTime >= fLength) || (m_fSpeed < 0f && fTime <= 0f))
			{
				m_bEnabled = false;
				Rebase(0f);
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;
		bool m_bPlayAutomatically = true;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null)
				{
					GetState(value.name, value);
				}
			}
		}

		public bool playAutomatically
		{
			get { return m_bPlayAutomatically; }
			set { m_bPlayAutomatically = value; }
		}

		// The state of a clip by name; a name it does not know gets a clip of one second (the art is not here).
		public AnimationState this[string name]
		{
			get { return GetState(name, null); }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			if (m_Clip == null)
			{
				return false;
			}
			return Play(m_Clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			if (animation == null)
			{
				return false;
			}
			AnimationState target = GetState(animation, null);
			foreach (AnimationState state in m_States)
			{
				if (state != target)
				{
					state.Stop();
				}
			}
			target.Play();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in m_States)
			{
				state.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState state = FindState(name);
			if (state != null)
			{
				state.Stop();
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_States)
			{
				state.time = 0f;
			}
		}

		// Nothing is posed on the stand-in.
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
		}

		// The engine starts the default clip when the component comes alive, if it plays automatically.
		void Start()
		{
			if (m_bPlayAutomatically && m_Clip != null)
			{
				Play();
			}
		}

		AnimationState FindState(string name)
		{
			foreach (AnimationState state in m_States)
			{
				if (state.name == name)
				{
					return state;
				}
			}
			return null;
		}

		AnimationState GetState(string name, AnimationClip clip)
		{
			AnimationState state = FindState(name);
			if (state == null)
			{
				if (clip == null)
				{
					clip = new AnimationClip();
					clip.name = name;
				}
				state = new AnimationState(clip, name);
				m_States.Add(state);
			}
			return state;
		}
	}

	// No pose is animated, and nothing reads back what an Animator plays.
	public sealed class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;

		public void Play(string stateName)
		{
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
		}
	}
}
