/*
 * Refills the player's shield by fSpeed per second up to CurrentMaxShield, once Init has run and
 * while the player is not destroyed.
 */
using UnityEngine;

public class ShipEquipment_HealthRegen : MonoBehaviour
{
	private Player m_Player;
	private float m_fSpeed;

	public void Init(Player player, float fSpeed)
	{
		m_Player = player;
		m_fSpeed = fSpeed;
	}

	void Update()
	{
		if (m_Player == null || m_Player.IsDestroyed)
			return;

		if (m_Player.Shield < m_Player.CurrentMaxShield)
		{
			m_Player.Shield = Mathf.Min(m_Player.Shield + m_fSpeed * Time.deltaTime, m_Player.CurrentMaxShield);
		}
	}
}
