/*
 * Keeps the font and size switching but never replaces the text.
 */
using UnityEngine;

public class LocalizationTextMeshFont : LocalizationTextMesh 
{
	
	protected override void UpdateText()
	{

	}
}
