/*
 * Scrolls the texture horizontally by progress: 0 gives offset -0.5, 0.25 gives -0.25 and 1 gives
 * 0.5.
 */
using UnityEngine;

public class ProgressRing : MonoBehaviour
{
	public void SetProgress(float fProgress)
	{
		renderer.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(fProgress), 0.0f));
	}
}
