/*
 * Enables or disables every renderer in the assigned array together through Show and Hide.
 */
using UnityEngine;

public class ToggleRenderers : MonoBehaviour
{
	public Renderer[] _Renderers;

	public void Show()
	{
		foreach(Renderer renderer in _Renderers)
		{
			renderer.enabled = true;
		}
	}

	public void Hide()
	{
		foreach(Renderer renderer in _Renderers)
		{
			renderer.enabled = false;
		}
	}
}
