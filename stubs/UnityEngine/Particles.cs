// Stands in for the Unity engine: ParticleSystem and its Particle (nothing is drawn; the particles given to it are held and age with the game time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
			public float size;
			public float rotation;
			public float angularVelocity;
			public Color32 color;
			public uint randomSeed;
		}

		// The engine's defaults for what the game does not set.
		const float Duration = 5f;
		const float StartSize = 1f;

		bool m_bPlayOnAwake = true;
		bool m_bLoop = true;
		bool m_bEnableEmission = true;
		float m_fStartLifetime = 5f;
		float m_fStartSpeed = 5f;

		// Playback: the system time when it last started or paused, and the game time then.
		bool m_bPlaying;
		bool m_bPaused;
		float m_fBaseTime;
		float m_fBaseGameTime;

		// The living particles, as they were at m_fParticlesGameTime.
		List<Particle> m_Particles = new List<Particle>();
		float m_fParticlesGameTime;

		public bool playOnAwake
		{
			get { return m_bPlayOnAwake; }
			set { m_bPlayOnAwake = value; }
		}

		public bool loop
		{
			get { return m_bLoop; }
			set { m_bLoop = value; }
		}

		public bool enableEmission
		{
			get { return m_bEnableEmission; }
			set { m_bEnableEmission = value; }
		}

		public float startLifetime
		{
			get { return m_fStartLifetime; }
			set { m_fStartLifetime = value; }
		}

		public float startSpeed
		{
			get { return m_fStartSpeed; }
			set { m_fStartSpeed = value; }
		}

		// Playing from Play until Stop or Pause; a system that does not loop ends once its duration and its particles' lifetime have passed.
		public bool isPlaying
		{
			get
			{
				if (!m_bPlaying || m_bPaused)
				{
					return false;
				}
				if (!m_bLoop && ElapsedTime() >= Duration + Math.Max(0f, m_fStartLifetime))
				{
					m_bPlaying = false;
					m_fBaseTime = 0f;
					return false;
				}
				return true;
			}
		}

		public float time
		{
			get
			{
				float fElapsed = ElapsedTime();
				if (m_bLoop)
				{
					return fElapsed % Duration;
				}
				return Math.Min(fElapsed, Duration);
			}
			set
			{
				m_fBaseTime = Math.Max(0f, value);
				m_fBaseGameTime = Time.time;
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.PlayThis();
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_bPlaying = false;
				system.m_bPaused = false;
				system.m_fBaseTime = 0f;
			}
		}

		public void Pause()
		{
			foreach (ParticleSystem system in Systems(true))
			{
				system.PauseThis();
			}
		}

		public void Clear()
		{
			foreach (ParticleSystem system in Systems(true))
			{
				system.m_Particles.Clear();
			}
		}

		// Emits now, from the system's position, with its start settings.
		public void Emit(int count)
		{
			AgeParticles();
			Vector3 vPosition = transform != null ? transform.position : Vector3.zero;
			Vector3 vDirection = transform != null ? transform.forward : Vector3.forward;
			for (int i = 0; i < count; i++)
			{
				Particle particle = new Particle();
				particle.position = vPosition;
				particle.velocity = vDirection * m_fStartSpeed;
				particle.lifetime = m_fStartLifetime;
				particle.startLifetime = m_fStartLifetime;
				particle.size = StartSize;
				particle.color = Color.white;
				particle.randomSeed = (uint)Random.Range(0, int.MaxValue);
				m_Particles.Add(particle);
			}
		}

		public int GetParticles(Particle[] particles)
		{
			AgeParticles();
			int nCount = Math.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, nCount);
			return nCount;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			m_fParticlesGameTime = Time.time;
			int nCount = Math.Min(size, particles.Length);
			for (int i = 0; i < nCount; i++)
			{
				if (particles[i].lifetime > 0f)
				{
					m_Particles.Add(particles[i]);
				}
			}
		}

		// The engine starts a system that plays on awake when its object becomes active.
		void OnEnable()
		{
			if (m_bPlayOnAwake && !m_bPlaying)
			{
				PlayThis();
			}
		}

		void PlayThis()
		{
			if (m_bPlaying && !m_bPaused)
			{
				return;
			}
			if (!m_bPlaying)
			{
				m_fBaseTime = 0f;
			}
			AgeParticles();
			m_bPlaying = true;
			m_bPaused = false;
			m_fBaseGameTime = Time.time;
		}

		void PauseThis()
		{
			if (m_bPlaying && !m_bPaused)
			{
				AgeParticles();
				m_fBaseTime = ElapsedTime();
				m_bPaused = true;
			}
		}

		float ElapsedTime()
		{
			if (!m_bPlaying || m_bPaused)
			{
				return m_fBaseTime;
			}
			return m_fBaseTime + Math.Max(0f, Time.time - m_fBaseGameTime);
		}

		// Particles move and age while the system is not paused; those whose lifetime ran out are gone.
		void AgeParticles()
		{
			float fNow = Time.time;
			float fDelta = m_bPaused ? 0f : fNow - m_fParticlesGameTime;
			m_fParticlesGameTime = fNow;
			if (fDelta <= 0f || m_Particles.Count == 0)
			{
				return;
			}
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle particle = m_Particles[i];
				particle.lifetime -= fDelta;
				if (particle.lifetime <= 0f)
				{
					m_Particles.RemoveAt(i);
					continue;
				}
				particle.position += particle.velocity * fDelta;
				particle.rotation += particle.angularVelocity * fDelta;
				m_Particles[i] = particle;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			if (!withChildren || gameObject == null)
			{
				return new ParticleSystem[] { this };
			}
			return gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}
	}
}
