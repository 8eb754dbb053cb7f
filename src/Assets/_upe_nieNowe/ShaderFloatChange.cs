/*
 * Gives the listed renderers a private copy of _Material at Start and pushes _Value into the named
 * float property every frame, so changing _Value drives the shader.
 */
using UnityEngine;

public class ShaderFloatChange : MonoBehaviour
{

	public float _Value;
	public string _PropertyName;
	public Renderer[] _Renderers;
	public Material _Material;

	private Material m_MaterialCopy;

	// Use this for initialization
	void Start()
	{
		m_MaterialCopy = Instantiate(_Material) as Material;

		foreach (Renderer ren in _Renderers)
		{
			ren.material = m_MaterialCopy;
		}
	}

	// Update is called once per frame
	void Update()
	{

		m_MaterialCopy.SetFloat(_PropertyName, _Value);
	}

	[ContextMenu("GetRenderersInChildren")]
	void GetRenderers()
	{
		_Renderers = GetComponentsInChildren<Renderer>();
	}
}
