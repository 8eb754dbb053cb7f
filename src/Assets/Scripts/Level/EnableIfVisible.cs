/*
 * Pauses and resumes an object's child particle systems and legacy animation as the game camera
 * moves. It compares the object's depth with the camera's current fast position. Start builds an
 * allowed window from MinRange, shifted by the camera's water offset, and disables the component
 * when no camera singleton exists. Update then toggles the effects only when the object enters or
 * leaves that window.
 */
using UnityEngine;

public class EnableIfVisible : MonoBehaviour
{

    #region private fields
    private int fast_pos;
    /// <summary>
    /// Starts true, so the first frame outside the window stops the effects.
    /// </summary>
    private bool status;
    private ParticleSystem[] particles;

    private Transform m_CoTransform;
    private float m_fMinRange;
    private float m_fMaxRange = 8.0f;
    #endregion

    #region public fields
    public float MinRange = -12.0f;

    public bool UseOnParticles = false;
    public bool UseOnAnimations = false;
    #endregion

	void Start ()
    {
        m_CoTransform = transform;

        float offSet = GameCamera.GetFastPosWaterOffset(m_CoTransform.position);

        // Example: MinRange -12 and an offset of 2 give a window from -10 to 6.
        m_fMinRange = MinRange + offSet;
        m_fMaxRange = 8.0f - offSet;

        if (GameCamera.singleton)
        {
            fast_pos = GameCamera.singleton.DistanceToFastPos(m_CoTransform.position.z);
            status = true;
            if (UseOnParticles)
            {
                particles = gameObject.GetComponentsInChildren<ParticleSystem>();
            }
        }
        else
        {
            enabled = false;
        }
	}
	
	// Update is called once per frame
    void Update()
    {
        fast_pos = GameCamera.singleton.DistanceToFastPos(m_CoTransform.position.z);

        // A positive value means the camera's fast position is larger than this object's.
        int i = GameCamera.singleton.fast_pos - fast_pos;
        if (i > m_fMaxRange || i < m_fMinRange)
        {
            if (status)
            {
                if (UseOnParticles)
                {
                    foreach (ParticleSystem particle in particles)
                        particle.Stop();
                }
                if (UseOnAnimations && animation)
                {
                    animation.Stop();
                }

                status = false;
            }
        }
        else if (!status)
        {
            if (UseOnParticles)
            {
                foreach (ParticleSystem particle in particles)
                    particle.Play();
            }
            if (UseOnAnimations && animation)
            {
                animation.Play();
            }

            status = true;
        }
    }
}
