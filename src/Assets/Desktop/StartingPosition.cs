/*
 * Moves the object to the world position _Position when it starts.
 */
using UnityEngine;

public class StartingPosition : MonoBehaviour 
{
	public Vector3 _Position;
	
	void Start () 
	{
		transform.position = _Position;
	}
}
