/*
 * Shows the icon that matches the current default controller type from GameInput. A gamepad gets
 * the gamepad icon; anything else gets the mouse icon when the mouse is enabled and one is
 * assigned, otherwise the remote icon. The icons refresh once on enable and then on each change
 * event, and the handler is removed on disable and destroy.
 */
using UnityEngine;


public class GamePadIconSelector : MonoBehaviour
{
	public GameObject _IconRemote;
	public GameObject _IconGamePad;
	public GameObject _IconMouse;

	void OnDestroy()
	{
		GameInput.EventDefaultGamePadChanged -= EvDefaultGamePadChanged;
	}

	// Use this for initialization
	void OnEnable ()
	{
		// The id argument is ignored because the type is read from GameInput, so passing 0 just
		// forces an immediate refresh; removing before adding keeps a single subscription.
		EvDefaultGamePadChanged(0);
		GameInput.EventDefaultGamePadChanged -= EvDefaultGamePadChanged;
		GameInput.EventDefaultGamePadChanged += EvDefaultGamePadChanged;
	}

	void OnDisable ()
	{
		GameInput.EventDefaultGamePadChanged -= EvDefaultGamePadChanged;
	}
	
	void EvDefaultGamePadChanged(int nDefaultGamePadId)
	{
		GamePad.GamePadControllerType coType = GameInput.DefaultGamePadType;
		
		_IconGamePad.SetActive(coType == GamePad.GamePadControllerType.GamePad);
		
		if(GameSettings.MouseEnabled && _IconMouse != null)
		{
			_IconMouse.SetActive(coType != GamePad.GamePadControllerType.GamePad);
			_IconRemote.SetActive(false);
		}
		else
		{
			_IconRemote.SetActive(coType != GamePad.GamePadControllerType.GamePad);
			
			if(_IconMouse != null)
			{
				_IconMouse.SetActive(false);
			}
		}
	}
}
