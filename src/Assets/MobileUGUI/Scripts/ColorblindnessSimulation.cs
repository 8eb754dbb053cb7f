/*
 * Editor context-menu tool that renders each material's main texture through a ramp-based shader
 * and saves the result as a PNG named after the texture. Materials come from _CustomMaterials plus
 * the shared materials of every active MeshRenderer in the scene, each processed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConvertMenuTextures : MonoBehaviour {
	
	public Shader _Shader;
	public float _RampOffset = 0.12f;
	public Texture _RampTexture;

	public Material [] _CustomMaterials;
	
	Material m_matConvert;
	Material ConvertMaterial
	{
		get
		{
			// Built once with the ramp texture and offset current at that moment; later inspector
			// changes do not reach the cached material.
			if(m_matConvert == null)
			{
				m_matConvert = new Material(_Shader);
				m_matConvert.SetTexture("_RampTex", _RampTexture);
				m_matConvert.SetFloat("_RampOffset", _RampOffset);
			}
			return m_matConvert;
		}
	}
	
	[ContextMenu("Convert")]
	void ConvertTextures()
	{
		MeshRenderer [] renderers = FindObjectsOfType<MeshRenderer>();
		
		List<Material> materials = new List<Material>(_CustomMaterials);
		foreach(MeshRenderer meshrend in renderers)
		{
			if(!materials.Contains(meshrend.sharedMaterial))
				materials.Add(meshrend.sharedMaterial);
		}
		
		print("renderers: " + renderers.Length + " / " + materials.Count);
		
		foreach(Material material in materials)
		{
			int width = material.mainTexture.width;
			int height = material.mainTexture.height;
			
			RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
			// ReadPixels copies from the active render texture, so it must be set before reading
			// and cleared before release.
			RenderTexture.active = rt;
			Graphics.Blit(material.mainTexture, rt, ConvertMaterial);
			
			Texture2D outTexture = new Texture2D(width, height);
			outTexture.ReadPixels(new Rect(0,0,width,height), 0, 0, false);
			outTexture.Apply();
			
			byte[] bytes = outTexture.EncodeToPNG();
			System.IO.File.WriteAllBytes("E:/menu/" + material.mainTexture.name + ".png", bytes);
			
			RenderTexture.active = null;
			RenderTexture.ReleaseTemporary(rt);
		}
	}
}
