/*
 * Spins a cloud about the world Y axis at angularSpeed degrees per second, only while it is
 * visible and the speed's magnitude is at least 0.1. Clouds are destroyed when the selected
 * quality preset disables them.
 */
using UnityEngine;

public class CloudAnimator : MonoBehaviour
{
    public float angularSpeed;
	public bool randomSpeed;
	public bool _Animate = false;
    
    float angle;
    Quaternion startRotation;
	Transform m_Transform;

	void Awake()
	{
		if(QualityManager._Selected != null)
		{
			if(!QualityManager._Selected._RenderClouds)
				Destroy(gameObject);
		}
		
		if(!_Animate)
			Destroy(this);
		
		if(randomSpeed)
			angularSpeed = Random.Range(-angularSpeed, angularSpeed);
		m_Transform = transform;
		startRotation = m_Transform.rotation;
        enabled = false;
	}

	// Update is called once per frame
	void Update ()
	{
        angle += angularSpeed * Time.deltaTime;
		m_Transform.rotation = Quaternion.Euler(0, angle, 0) * startRotation;
	}
    
    void OnBecameVisible()
    {
        if(Mathf.Abs(angularSpeed) >= 0.1f)
            enabled = true;
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }
}
