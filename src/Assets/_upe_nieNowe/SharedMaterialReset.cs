/*
 * Zeroes the channel's texture offset on the shared material, affecting every renderer using it.
 */
using UnityEngine;

public class SharedMaterialReset : MonoBehaviour
{
	public string _TextureChannel = "_MainTex";

	void Awake()
	{
		renderer.sharedMaterial.SetTextureOffset(_TextureChannel, Vector2.zero);
	}
}
