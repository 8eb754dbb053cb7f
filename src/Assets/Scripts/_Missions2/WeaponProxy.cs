/*
 * Forwards a Fire call to the first WeaponHostile found on this object or its children, caching
 * it.
 */
using UnityEngine;

public class WeaponProxy : MonoBehaviour {

	private WeaponHostile m_Weapon;
	
	void Fire()
	{
		if (!m_Weapon)	m_Weapon = gameObject.GetComponentInChildren<WeaponHostile>();
		if (m_Weapon)		m_Weapon.Fire();
	}
}
