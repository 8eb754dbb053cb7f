using UnityEngine;

// The stage's wind: a WindZone applies its wind at its position; the WindNodes sway with it.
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
