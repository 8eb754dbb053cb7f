/*
 * Flips the object's material between texture offset 0 and 0.5 every _TimeBtwFrames seconds,
 * alternating between the two halves of a texture. The flipping runs only while the component is
 * enabled, which Awake sets from _PlayOnAwake.
 */
using UnityEngine;


public class TutorialTouchScreen : MonoBehaviour
{	
	public bool _PlayOnAwake = true;
	public float _TimeBtwFrames = 0.5f;
	private bool m_bOver = true;
	private float m_fTimer = 0;
    private Renderer m_CORenderer;

    void Awake()
    {
        m_CORenderer = renderer;
		enabled = _PlayOnAwake;
    }

	void Update ()
	{
		m_fTimer += Time.deltaTime;
		if ( m_fTimer >= _TimeBtwFrames )
		{
			m_bOver = !m_bOver;
			m_fTimer = 0;

			if ( m_bOver ) m_CORenderer.material.SetTextureOffset ( "_MainTex" , Vector2.zero );
			else m_CORenderer.material.SetTextureOffset ( "_MainTex" , new Vector2(0.5f,0) );
		}
	}

	public void StartAnim ()
	{
		// Resets to the first frame and restarts the timer so the animation always resumes from a
		// known state.
		m_CORenderer.material.SetTextureOffset ( "_MainTex" , Vector2.zero );
		m_bOver = true;
		m_fTimer = 0;
		enabled = true;
	}

	public void StopAnim ( bool bHide )
	{
		enabled  = false;
		gameObject.SetActive ( !bHide );
	}

	public void StopAnimAndDestroy ( )
	{
		enabled  = false;
		Destroy ( gameObject );
	}

}
