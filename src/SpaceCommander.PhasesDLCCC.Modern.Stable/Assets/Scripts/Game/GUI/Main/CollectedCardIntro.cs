/*
 * Shows or hides this object whenever GameCamera reports being enabled, staying subscribed from
 * Awake until destruction.
 */
using UnityEngine;

public class CollectedCardIntro : MonoBehaviour 
{
	public Camera 		_Camera;
	public Transform	_MovingObject;

	private void Awake()
	{
		GameCamera.EventGameCameraEnabled += EvGameCameraEnabled;
	}

	private void OnDestroy()
	{
		GameCamera.EventGameCameraEnabled -= EvGameCameraEnabled;
	}

	private void EvGameCameraEnabled( bool bEnabled )
	{
		gameObject.SetActive( bEnabled );
	}
}
