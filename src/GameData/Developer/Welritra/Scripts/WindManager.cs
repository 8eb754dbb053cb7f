/*
 * Records the position and type passed to ApplyWind, replacing the previous ones.
 */
using UnityEngine;

public class WindManager : TSingleton<WindManager>
{
	public enum eWindType
	{
		None,
		Custom
	}

	private Vector3 m_vWindPosition;
	private eWindType m_eWindType = eWindType.None;

	public void ApplyWind(Vector3 vPosition, eWindType eType)
	{
		m_vWindPosition = vPosition;
		m_eWindType = eType;
	}
}
