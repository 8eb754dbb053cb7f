/*
 * Energy shield of one player's ship: a shield button press for that player, while SaveGame holds
 * at least one charge, uses up a charge and starts or refreshes a timed shield. Its duration comes
 * from SetUpgradeLvl, which must run before activation. The shield ends when the timer runs out or
 * the stage ends. Activated and Deactivated fire only on actual state changes.
 */
using UnityEngine;
using System;

public class ShipEquipment_EnergyShield : MonoBehaviour
{
	public Player _Player;
	public float _SphereRadius = 0.5f;
	public Vector2 _ActiveTimeMinMax = new Vector2(3.0f, 6.0f);	// active time at the first and the last upgrade level

	public static event Action<Player> EventActivated;
	public static event Action<Player> EventDeactivated;
	public static event Action EventShieldReused;

	private float m_fActiveTime;
	private float m_fCurrentActiveTime;
	private bool m_bActive;

	public float SphereRadius
	{
		get { return _SphereRadius; }
	}

	public float CurrentActiveTime
	{
		get { return m_fCurrentActiveTime; }
		set { m_fCurrentActiveTime = value; }
	}

	void Awake()
	{
		DialogGamePanel.EventBtnEnergyShieldPressed += EvBtnEnergyShieldPressed;
		Stage.EventGameOver += EvGameEnded;
		Stage.EventGameCompleted += EvGameEnded;
	}

	void OnDestroy()
	{
		DialogGamePanel.EventBtnEnergyShieldPressed -= EvBtnEnergyShieldPressed;
		Stage.EventGameOver -= EvGameEnded;
		Stage.EventGameCompleted -= EvGameEnded;
	}

	// nNumCollected: the charges the ship starts with (they are kept in SaveGame.CollectedNumEnergyShield)
	public void SetUpgradeLvl(int nLvl, int nNumCollected)
	{
		int nUpgradeLvl = Mathf.Clamp(nLvl, 0, UpgradeManager._MaxUpgradeEnergyShieldLvl - 1);
		// Example: with five levels, level 2 gives t = 0.5 and 4.5 seconds from the default 3 to 6
		// range, before the card factor.
		float t = UpgradeManager._MaxUpgradeEnergyShieldLvl > 1 ? (float)nUpgradeLvl / (float)(UpgradeManager._MaxUpgradeEnergyShieldLvl - 1) : 0.0f;

		m_fActiveTime = Mathf.Lerp(_ActiveTimeMinMax.x, _ActiveTimeMinMax.y, t);
		if (TSingleton<CardsManager>.IsSingletonCreated)
			m_fActiveTime *= TSingleton<CardsManager>.singleton.EnergyShieldTimeModificator;
	}

	public void ActivateOnce()
	{
		SaveGame.CollectedNumEnergyShield = Mathf.Max(0, SaveGame.CollectedNumEnergyShield - 1);
		// Pressing again while active refills the timer to the full duration rather than adding to
		// it.
		m_fCurrentActiveTime = m_fActiveTime;

		if (!m_bActive)
		{
			m_bActive = true;

			if (EventActivated != null)
				EventActivated(GetPlayer());
		}
	}

	void Update()
	{
		if (m_bActive)
		{
			m_fCurrentActiveTime -= Time.deltaTime;
			if (m_fCurrentActiveTime <= 0.0f)
				Deactivate();
		}
	}

	private void Deactivate()
	{
		m_fCurrentActiveTime = 0.0f;

		if (m_bActive)
		{
			m_bActive = false;

			if (EventDeactivated != null)
				EventDeactivated(GetPlayer());
		}
	}

	private Player GetPlayer()
	{
		// When not assigned, the player is looked up once on the parent and then kept.
		if (_Player == null && transform.parent != null)
			_Player = transform.parent.GetComponent<Player>();

		return _Player;
	}

	private void EvBtnEnergyShieldPressed(int nTouchID, Player player)
	{
		if (player != GetPlayer() || SaveGame.CollectedNumEnergyShield <= 0)
			return;

		ActivateOnce();

		// Raised after every button activation, the first one too.
		if (EventShieldReused != null)
			EventShieldReused();
	}

	private void EvGameEnded()
	{
		Deactivate();
	}
}
