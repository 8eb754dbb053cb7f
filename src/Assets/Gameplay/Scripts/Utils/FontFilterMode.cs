/*
 * Switches every listed font material's texture to point filtering when the object wakes.
 */
using UnityEngine;
public class FontFilterMode : MonoBehaviour
{
	public Material[] fonts;

	void Awake()
	{
		for(int i=0; i!=fonts.Length; ++i)
			fonts[i].mainTexture.filterMode = FilterMode.Point;
	}
}
