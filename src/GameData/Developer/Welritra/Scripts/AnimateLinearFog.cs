/*
 * Copies its fog switch, color and start/end distances into the global RenderSettings every frame,
 * so animating these fields animates the scene fog.
 */
using UnityEngine;

public class AnimateLinearFog : MonoBehaviour
{
	public bool _Fog;

	public Color _FogColor;

	public float _FogStart;

	public float _FogEnd;

	private void Start()
	{
	}

	private void Update()
	{
		RenderSettings.fog = _Fog;
		RenderSettings.fogColor = _FogColor;
		RenderSettings.fogStartDistance = _FogStart;
		RenderSettings.fogEndDistance = _FogEnd;
	}
}
