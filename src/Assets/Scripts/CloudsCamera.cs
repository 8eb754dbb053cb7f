/*
 * Renders the cloud layers with this camera into a low-resolution render texture and shows it on a
 * quad that covers the main camera's view, while the main camera stops drawing the Clouds layer.
 * Start does all the setup once and chooses between mesh and particle clouds, and OnRenderImage
 * applies cameraFxMaterial to this camera's output.
 */
using UnityEngine;

public class CloudsCamera : MonoBehaviour
{
	public bool renderClouds;

	public bool enableParticleClouds;

	public MeshFilter cloudsPlane;

	private Camera mainCamera;

	public LayerMask cloudsLayerMask;

	public LayerMask unitsLayerMask;

	public GameObject clouds;

	public GameObject particleClouds;

	public Material cameraFxMaterial;

	public int resolution = 128;

	void Start ()
	{
		mainCamera = Camera.main;

		if (! renderClouds)
		{
			gameObject.SetActive (false);
			return;
		}

		if (clouds)
		{
			clouds.SetActive (! enableParticleClouds);
		}

		if (particleClouds)
		{
			particleClouds.SetActive (enableParticleClouds);
		}
		
		camera.enabled = true;

		CreatePlane ();

		float aspect = (float) Screen.width / (float) Screen.height;

		// Horizontal vignette offset that centres a texture scaled by aspect: a 16:9 screen gives
		// aspect 1.78 and an offset of about -0.39.
		float offset = (1.0f - aspect) * 0.5f;

		// Height is resolution and width follows the aspect, so 128 on a 16:9 screen gives 228 by
		// 128.
		RenderTexture renderTexture = new RenderTexture (Mathf.RoundToInt(aspect * resolution), resolution, 16, RenderTextureFormat.ARGB32);

		renderTexture.isPowerOfTwo = true;

		renderTexture.Create ();

		Material material = cloudsPlane.renderer.material;

		material.mainTexture = renderTexture;

		if (cameraFxMaterial)
		{
			Color flashColor = new Color (0, 0, 0, 0);

			cameraFxMaterial.SetColor ("_FlashColor", flashColor);

			cameraFxMaterial.SetTextureScale ("_VignetteTex", new Vector2(aspect, 1));

			cameraFxMaterial.SetTextureOffset ("_VignetteTex", new Vector2(offset, 0));
		}

		camera.targetTexture = renderTexture;

		// This camera draws cloudsLayerMask, while the main camera drops only the layer named
		// Clouds.
		int cloudsBitMask = 1 << LayerMask.NameToLayer ("Clouds");

		camera.cullingMask = (int)cloudsLayerMask;

		mainCamera.cullingMask &= ~cloudsBitMask;
	}

	void OnRenderImage (RenderTexture src, RenderTexture dst)
	{
		Graphics.Blit (src, dst, cameraFxMaterial);
	}

	/// <summary>
	/// Builds a quad from the main camera's screen corners at depth 1, in the order bottom-left,
	/// top-left, top-right, bottom-right, relative to the grandparent's position; triangles 0-1-2
	/// and 0-2-3 cover it.
	/// </summary>
	void CreatePlane ()
	{
		Vector3[] corners = new Vector3[4];
		Vector2[] uvs = new Vector2[4];
		
		int[] triangles = new int[6];

		Vector3 corner = Vector3.zero;

		corner.z = 1;

		Vector3 offset = transform.parent.parent.position;

		corners[0] = mainCamera.ScreenToWorldPoint (corner) - offset;

		corner.y = Screen.height;

		corners[1] = mainCamera.ScreenToWorldPoint (corner) - offset;

		corner.x = Screen.width;

		corners[2] = mainCamera.ScreenToWorldPoint (corner) - offset;

		corner.y = 0;

		corners[3] = mainCamera.ScreenToWorldPoint (corner) - offset;

		uvs[0] = new Vector2(0, 0);

		uvs[1] = new Vector2(0, 1);

		uvs[2] = new Vector2(1, 1);

		uvs[3] = new Vector2(1, 0);
		
		triangles[0] = 0;
		
		triangles[1] = 1;
		
		triangles[2] = 2;
		
		triangles[3] = 0;
		
		triangles[4] = 2;
		
		triangles[5] = 3;
		
		Mesh mesh = new Mesh();
		
		mesh.vertices = corners;
		
		mesh.uv = uvs;
		
		mesh.SetTriangles (triangles, 0);
		
		mesh.Optimize ();
		
		mesh.RecalculateBounds ();
		
		cloudsPlane.mesh = mesh;
	}
}
