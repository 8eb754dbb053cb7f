/*
 * Electric trap between two nodes: a Player-tagged collider entering the trigger becomes a target,
 * takes damage every frame and is linked to the nodes by a pool of ShockLightning bolts. Bolts are
 * re-aimed when targets change and switched off when the last target leaves, on Stage game over,
 * completion or quit, or permanently through KillForever. Start builds the pool and subscribes to
 * the Stage events, which OnDestroy removes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShockingWarTowers : MonoBehaviour
{
	public Transform[]			_LightningNodes;
	public ParticleSystem		_NodeFlash;
	public GameObject			_LightningPrefab;
	public int					_MaxPioruns;
	public AudioSource			_Sound;
	public float				_PlayerDamage;
	public Collider				_AdditionalCollider;

	private List<Player>		m_Targets = new List<Player>();
	private ShockLightning[]	m_Lightnings;
	private bool				m_TowersAreDead;

	public int					_HitFxIndex = 6;

	void Start()
	{
		// Fewer than two bolts marks the towers dead, so trigger and Stage handlers return early.
		if (_MaxPioruns < 2)
		{
			Debug.LogError("Not enough PIORUNS. Aborting discharge");
			m_TowersAreDead = true;

			return;
		}

		m_Lightnings = new ShockLightning[_MaxPioruns];

		for (int i = 0; i < m_Lightnings.Length; ++i)
		{
			m_Lightnings[i] = (Instantiate(_LightningPrefab) as GameObject).GetComponent<ShockLightning>();
			m_Lightnings[i].transform.parent = transform;
		}

		// Update runs only while targets are present; OnTriggerEnter turns it on.
		enabled = false;

		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventQuitGame += EvQuitGame;
	}

	void Update()
	{
		foreach (Player p in m_Targets)
		{
			if (p == null)
			{
				m_Targets.Remove(p);
				return;
			}

			// _PlayerDamage is per second: 30 at 60 fps deals 0.5 per frame. An _HitFxIndex of -1
			// or lower skips the hit effect.
			p.TakeDamage(_PlayerDamage * Time.deltaTime, p.Position, 0);
			if (_HitFxIndex > -1)
				TSingleton<FXManager>.singleton.HitFX(_HitFxIndex, p.Position);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_TowersAreDead)
			return;

		if (other.tag != "Player")
		{
			return;
		}

		Player newPlayer = other.GetComponent<Player>();

		// A player already listed is ignored, so a repeated enter neither duplicates damage nor
		// replays effects.
		foreach (Player p in m_Targets)
		{
			if (p == newPlayer)
			{
				return;
			}
		}
		
		m_Targets.Add(newPlayer);
		
		if (_NodeFlash)
			_NodeFlash.Play();

		InitLightnings();
		_Sound.Play();

		Camera.main.SendMessage("CallMediumShake", SendMessageOptions.DontRequireReceiver);
		enabled = true;
	}

	void OnTriggerExit(Collider other)
	{
		if (m_TowersAreDead)
			return;

		if (other.tag != "Player")
		{
			return;
		}

		Player oldPlayer = other.GetComponent<Player>();
		m_Targets.Remove(oldPlayer);

		if (m_Targets.Count == 0)
		{
			foreach (ShockLightning l in m_Lightnings)
			{
				l.Deactivate();
			}
			
			if (_NodeFlash)
				_NodeFlash.Stop();

			_Sound.Stop();
			enabled = false;
		}
		else
		{
			// Remaining targets stay shocked, with bolts re-aimed at them.
			InitLightnings();
		}
	}

	/// <summary>
	/// Two targets split the pool in thirds: node 0 to first player, player to player, node 1 to
	/// second player; 7 bolts give 0-1, 2-3, 4-6. Otherwise halves run from each node to the first
	/// target only. Needs at least two nodes.
	/// </summary>
	void InitLightnings()
	{
		for (int i = 0; i < m_Lightnings.Length; i++)
		{
			if (m_Targets.Count == 2)
			{
				if (i < m_Lightnings.Length / 3)
				{
					m_Lightnings[i].Init(_LightningNodes[0],m_Targets[0].transform);
				}
				else if (i < 2 * m_Lightnings.Length / 3)
				{
					m_Lightnings[i].Init(m_Targets[0].transform, m_Targets[1].transform);
				}
				else
				{
					m_Lightnings[i].Init(_LightningNodes[1], m_Targets[1].transform);
				}
			}
			else
			{
				if (i < m_Lightnings.Length / 2)
				{
					m_Lightnings[i].Init(_LightningNodes[0], m_Targets[0].transform);
				}
				else
				{
					m_Lightnings[i].Init(_LightningNodes[1], m_Targets[0].transform);
				}
			}
		}
	}

	/// <summary>
	/// Unlike the Stage handlers, also sets the dead flag so later trigger events are ignored.
	/// </summary>
	public void KillForever()
	{
		foreach (ShockLightning l in m_Lightnings)
		{
			l.Deactivate();
		}

		if (_NodeFlash)
			_NodeFlash.Stop();
		_Sound.Stop();

		m_TowersAreDead = true;
		enabled = false;
	}

	void EvGameOver()
	{
		DeactivateElectroShock();
	}

	void EvGameCompleted()
	{
		DeactivateElectroShock();
	}

	void EvQuitGame()
	{
		DeactivateElectroShock();
	}

	void DeactivateElectroShock()
	{
		if (!m_TowersAreDead)
		{
			foreach (ShockLightning l in m_Lightnings)
			{
				l.Deactivate();
			}
			
			if (_NodeFlash)
				_NodeFlash.Stop();
			_Sound.Stop();

			enabled = false;
		}
	}

	void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventQuitGame -= EvQuitGame;
	}

	/// <summary>
	/// Hands trigger detection from this object's collider to _AdditionalCollider.
	/// </summary>
	void ActivateSpecialCollider()
	{
		collider.enabled = false;
		_AdditionalCollider.enabled = true;
	}
}
