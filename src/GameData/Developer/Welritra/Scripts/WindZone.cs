/*
 * In Awake, applies a preset wind type at this position through WindManager and then disables
 * itself. Custom and None do nothing.
 */
using UnityEngine;

public class WindZone : MonoBehaviour
{
	public WindManager.eWindType _Type = WindManager.eWindType.Custom;

	private void Awake()
	{
		if (_Type != WindManager.eWindType.Custom && _Type != WindManager.eWindType.None)
		{
			TSingleton<WindManager>.singleton.ApplyWind(base.transform.position, _Type);
			base.enabled = false;
		}
	}
}
