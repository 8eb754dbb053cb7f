/*
 * Triggers a medium camera shake each time this component becomes enabled.
 */
using UnityEngine;

public class CameraShakeOnEnable : MonoBehaviour {
	
	void OnEnable () 
	{
		TSingleton<CameraFX>.singleton.CallMediumShake();
	}
	
}
