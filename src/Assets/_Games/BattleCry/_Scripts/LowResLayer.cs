/*
 * Renders objects on the "Clouds" layer through a hidden camera into a texture one tenth the
 * screen size, and blits that texture over this camera's image through the shader as "_Layer".
 * OnRenderObject lazily builds the texture and camera, then renders at the main camera's pose
 * before OnRenderImage reads the texture. OnDisable destroys the texture, camera object and
 * material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LowResLayer : MonoBehaviour {

	GameObject ppCameraGO;											
	RenderTexture m_RefractionTexture;								
	public Shader shader;											
	Material m_Material;											
	
	void Start()
	{
	}

	protected Material material
	{
		get {
			// Built on first use from the assigned shader; HideAndDontSave keeps it out of the
			// hierarchy and unsaved.
			if (m_Material == null)
			 {
				 m_Material = new Material(shader);
				 m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}

	void OnRenderObject()
	{
		PrepareStuff();

		// Skipped when the hidden camera itself is rendering, since its Render call fires
		// OnRenderObject again and would recurse.
		if (Camera.current != ppCameraGO.camera)
		{
			ppCameraGO.transform.position = Camera.main.transform.position;
			ppCameraGO.transform.rotation = Camera.main.transform.rotation;
			ppCameraGO.camera.Render();
		}
	}

	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		material.SetTexture("_Layer", m_RefractionTexture);
		Graphics.Blit(src, dest, material);
	}

	private void PrepareStuff()
	{
		Camera.main.depthTextureMode = DepthTextureMode.Depth;

		// Create the render texture for the capture if it doesn't exist
		if (!m_RefractionTexture)
		{
			// Example: a 1920x1080 screen gives a 192x108 texture with a 32-bit depth buffer; the
			// size is fixed once created.
			m_RefractionTexture = new RenderTexture(Mathf.RoundToInt(Screen.width * 0.1f), Mathf.RoundToInt(Screen.height * 0.1f), 32, RenderTextureFormat.ARGB32);
			m_RefractionTexture.name = "Transparent Overlay";
			m_RefractionTexture.hideFlags = HideFlags.DontSave;
			m_RefractionTexture.Create();
		}

		// Background camera
		if (!ppCameraGO)
		{
			ppCameraGO = new GameObject("Post Processing Camera", typeof(Camera));
			ppCameraGO.camera.enabled = false;
			ppCameraGO.hideFlags = HideFlags.DontSave;
			ppCameraGO.camera.depthTextureMode = DepthTextureMode.None;
			ppCameraGO.camera.cullingMask = 1 << LayerMask.NameToLayer("Clouds");
			ppCameraGO.camera.enabled = false;
			ppCameraGO.camera.clearFlags = CameraClearFlags.SolidColor;
			// Each render clears to black with alpha 0.1 before drawing the clouds.
			ppCameraGO.camera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.1f);
			ppCameraGO.camera.targetTexture = m_RefractionTexture;

			// Set the same properties of the camera
			ppCameraGO.camera.nearClipPlane = Camera.main.nearClipPlane;
			ppCameraGO.camera.farClipPlane = Camera.main.farClipPlane;
			ppCameraGO.camera.fieldOfView = Camera.main.fieldOfView;
		}
	}

	// Clean the object resources (camera object and render texture)
	void OnDisable()
	{
		if (m_RefractionTexture)
		{
			DestroyImmediate(m_RefractionTexture);
			m_RefractionTexture = null;
		}
		
		if (ppCameraGO)
		{
			DestroyImmediate(ppCameraGO);
			ppCameraGO = null;
		}

		if(m_Material)
		{
			DestroyImmediate(m_Material);
		}
	}
}
