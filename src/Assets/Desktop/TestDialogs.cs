/*
 * Debug overlay showing whether the sign-in root object is active on its own and in the hierarchy,
 * with a button that toggles it.
 */
using UnityEngine;

public class TestDialogs : MonoBehaviour 
{
	public GameObject _RootSignInToFB;
	
	void OnGUI()
	{
		GUI.Label(new UnityEngine.Rect(0, 0, 400, 50), "Login -> " + _RootSignInToFB.activeSelf + " -> " + _RootSignInToFB.activeInHierarchy);
		if(GUI.Button(new UnityEngine.Rect(0, 60, 100, 50), "Enabled = " + _RootSignInToFB.activeSelf)) 
		{
			_RootSignInToFB.SetActive(!_RootSignInToFB.activeSelf);
		}
	}
}
