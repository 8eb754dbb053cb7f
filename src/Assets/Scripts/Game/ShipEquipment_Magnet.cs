/*
 * Pulls uncollected bonuses within a radius toward the ship once Activate is called. It tracks
 * bonuses through Bonus events in its own list, or works on a list from SetBonusList; a list
 * marked shared is only read, never changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipEquipment_Magnet : MonoBehaviour
{
	public Vector2 _RadiusMinMax = new Vector2(1.0f, 3.0f);	// radius at the first and the last upgrade level
	public float _Speed = 6.0f;

	private List<Bonus> m_Bonuses = new List<Bonus>();
	private bool m_bSharedList;
	private bool m_bActive;
	private float m_fRadius;

	void Awake()
	{
		m_fRadius = _RadiusMinMax.x;

		Bonus.EventCreated += EvBonusCreated;
		Bonus.EventDestroyed += EvBonusDestroyed;
	}

	void OnDestroy()
	{
		Bonus.EventCreated -= EvBonusCreated;
		Bonus.EventDestroyed -= EvBonusDestroyed;
	}

	public void SetUpgradeLvl(int nLvl)
	{
		int nLevels = UpgradeManager._MaxUpgradeMagnetLvl;
		// Example: with four levels, level 1 gives t = 1/3 and a radius of about 1.67 from the
		// default 1 to 3 range.
		float t = nLevels > 1 ? Mathf.Clamp01((float)nLvl / (float)(nLevels - 1)) : 0.0f;

		m_fRadius = Mathf.Lerp(_RadiusMinMax.x, _RadiusMinMax.y, t);
	}

	public void SetBonusList(List<Bonus> bonuses, bool bShared)
	{
		m_Bonuses = bonuses;
		m_bSharedList = bShared;
	}

	public void Activate()
	{
		m_bActive = true;
	}

	void Update()
	{
		if (!m_bActive)
			return;

		Vector3 vPosition = transform.position;
		float fSqrRadius = m_fRadius * m_fRadius;
		float fStep = _Speed * Time.deltaTime;

		for (int i = m_Bonuses.Count - 1; i >= 0; --i)
		{
			Bonus bonus = m_Bonuses[i];
			if (bonus == null)
			{
				if (!m_bSharedList)
					m_Bonuses.RemoveAt(i);
				continue;
			}

			if (bonus.IsCollected)
				continue;

			Vector3 vBonus = bonus.transform.position;
			Vector3 vTarget = vPosition;
			// The pull is horizontal: the target takes the bonus's own height.
			vTarget.y = vBonus.y;

			Vector3 vDelta = vTarget - vBonus;
			if (vDelta.sqrMagnitude <= fSqrRadius && vDelta.sqrMagnitude > 0.0f)
			{
				float fDistance = vDelta.magnitude;
				// The bonus moves at most the remaining distance, so it stops at the ship instead
				// of passing it; the zero check above avoids dividing by zero.
				bonus.transform.position = vBonus + vDelta / fDistance * Mathf.Min(fStep, fDistance);
			}
		}
	}

	private void EvBonusCreated(Bonus bonus)
	{
		if (!m_bSharedList && !m_Bonuses.Contains(bonus))
			m_Bonuses.Add(bonus);
	}

	private void EvBonusDestroyed(Bonus bonus)
	{
		if (!m_bSharedList)
			m_Bonuses.Remove(bonus);
	}
}
