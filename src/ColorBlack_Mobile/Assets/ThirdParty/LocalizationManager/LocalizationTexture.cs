/*
 * Sets the renderer's _MainTex to the texture the LocalizationManager returns for _TextID, on
 * Start and again on every language-loaded event, without checking whether the language changed.
 */
using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
public class LocalizationTexture : MonoBehaviour 
{
	public string _TextID;
	
	private Material m_COMaterial;
	
	void Awake()
	{
		// Accessing renderer.material gives this object its own material instance, so the texture
		// change affects only this renderer.
		m_COMaterial = renderer.material;
        
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;
	}

	void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
	}
	
	void Start()
	{
		UpdateText();
	}

	private void EvNewLanguageLoaded( LocalizationManager.ELanguageID eLanguageID )
	{
		UpdateText();
    }

	protected virtual void UpdateText()
	{
		m_COMaterial.SetTexture( "_MainTex", TSingleton<LocalizationManager>.singleton.GetTextureText( this._TextID ) );
	}
}
