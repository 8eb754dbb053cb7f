/*
 * Moves the shared material's main texture offset toward the device acceleration times
 * _ShiftFactor, smoothed over _ShiftTime seconds. Writing to the shared material moves the texture
 * on every renderer that uses it. The Z component is dropped when the result is converted back to
 * Vector2.
 */
using UnityEngine;

public class MaterialAccelerometer : MonoBehaviour
{
    public float _ShiftFactor;
    public float _ShiftTime;

    private Vector3	m_vRefVector;
    private Renderer m_CoRenderer;

    //---------------------------------------------------------------------
    void Start()
    {
	    m_CoRenderer = renderer;
    }
    //---------------------------------------------------------------------
    void Update()
    {
	    Vector2 offset = Vector3.SmoothDamp( m_CoRenderer.sharedMaterial.GetTextureOffset( "_MainTex" ),
		    Input.acceleration * _ShiftFactor, ref m_vRefVector, _ShiftTime );

	    m_CoRenderer.sharedMaterial.SetTextureOffset( "_MainTex", offset );
    }
}
