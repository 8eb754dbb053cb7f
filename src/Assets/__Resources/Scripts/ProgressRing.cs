using UnityEngine;

// A ring that fills as a progress goes from 0 to 1 (rescuing a human, picking a wreck, holding skip):
// like ProgressRingCounter, the ring texture slides along its offset from -0.5 (empty) to 0.5 (full).
public class ProgressRing : MonoBehaviour
{
	public void SetProgress(float fProgress)
	{
		renderer.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(fProgress), 0.0f));
	}
}
