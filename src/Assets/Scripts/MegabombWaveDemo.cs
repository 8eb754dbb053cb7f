/*
 * Grows this object's scale uniformly by GrowthSpeed per second and destroys it once ttl seconds
 * have passed. It deals no damage and raises no events.
 */
using UnityEngine;

public class MegabombWaveDemo : MonoBehaviour {
    private Transform m_COTransform;

    public float ttl = 1.0f;
    public float GrowthSpeed;
	
	protected void	Awake ()
    {
        m_COTransform = transform;
        enabled = true;
	}
	
	protected void	Update ()
    {
        m_COTransform.localScale = m_COTransform.localScale + Vector3.one * GrowthSpeed * Time.deltaTime;
        ttl -= Time.deltaTime;
        if (ttl <= 0.0f)
        {
            EvWaveFinished();
        }
	}

    protected void EvWaveFinished()
    {
        Destroy(gameObject);
    }
}
