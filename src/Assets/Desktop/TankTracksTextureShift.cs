/*
 * Scrolls track textures vertically in proportion to how far the object moved since the previous
 * frame, writing the same offset to every listed texture property. It reads the current offset
 * from _MainTex, keeps the y offset within about plus or minus 1, and stays disabled until the
 * renderer becomes visible.
 */
using UnityEngine;

public class TankTracksTextureShift : MonoBehaviour
{
	public float _ShiftSpeed;
	public string[] _TextureChannels;

	Renderer m_CoRenderer;
	Transform m_CoTransform;

	Vector3 m_vLastPos;
	Vector2 m_vNewOffset;
	
	Material m_Material;

	void Start()
	{
		m_CoRenderer = renderer;
		m_CoTransform = transform;

		m_vLastPos = m_CoTransform.position;
		
		if(!m_CoRenderer.isVisible)
			enabled = false;
	}

	void Update()
	{
		if(m_CoTransform == null)
			m_CoTransform = transform;

		if((m_CoTransform.position - m_vLastPos).magnitude > 0.001f)
		{
			m_Material = m_CoRenderer.material;
			
			m_vNewOffset = m_Material.GetTextureOffset("_MainTex") + (Vector2.up * Vector3.Distance(m_CoTransform.position, m_vLastPos) * _ShiftSpeed);

			if(m_vNewOffset.y > 1.0f) m_vNewOffset.y -= 1.0f;
			else if(m_vNewOffset.y < -1.0f) m_vNewOffset.y += 1.0f;

			foreach(string tmpChannel in _TextureChannels)
			{
				m_Material.SetTextureOffset(tmpChannel, m_vNewOffset);
			}
		}
		
		m_vLastPos = m_CoTransform.position;
	}

	void OnBecameVisible()
	{
		enabled = true;
	}
}
