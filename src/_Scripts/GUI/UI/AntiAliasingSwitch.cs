/*
 * Disables any AntialiasingAsPostEffect component on this same GameObject once, at Start.
 */
using UnityEngine;

public class AntiAliasingSwitch : MonoBehaviour 
{

	void Start () 
	{
		AntialiasingAsPostEffect script = gameObject.GetComponent<AntialiasingAsPostEffect>();

		if(script)
		{
			script.enabled = false;
		}	
	}
}
