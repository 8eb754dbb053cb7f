/*
 * Persistent singleton that forwards login state, alias, id and avatar queries to
 * IDGameCenterWrapper.singleton; the last Awake to run owns the static field.
 */
using UnityEngine;

public class IDSocial : MonoBehaviour
{
	public static IDSocial singleton;
	#region UNITY_CALLS
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		singleton = this;
	}
	#endregion
	public bool isLoggedIn()
	{
		return IDGameCenterWrapper.singleton.IsLoggedIn;
	}
	
	public string Alias()
	{
		return IDGameCenterWrapper.singleton.PlayerAlias;
	}
	
	public string ID()
	{
		return IDGameCenterWrapper.singleton.PlayerIdentifier;
	}
	public Texture2D Avatar()
	{
		return IDGameCenterWrapper.singleton.GetUserAvatar(ID());
	}
}
