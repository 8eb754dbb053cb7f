/*
 * Applies the chosen transparency sort mode to the attached camera on Awake.
 */
using UnityEngine;

public class CameraSorting : MonoBehaviour {

	public TransparencySortMode SortMode;
	
	public Texture2D TestTexture;
	public Shader OverDrawShader;
				
	// Use this for initialization
	void Awake () 
	{
		camera.transparencySortMode = SortMode;
	}
		

}
