using UnityEngine;

// The wreck of a destroyed ship: it falls, spinning, and is removed after _LifeTime seconds.
public class Wrecked : MonoBehaviour
{
	public float _LifeTime = 3.0f;
	public float _Gravity = 9.81f;
	public Vector3 _AngularSpeed = new Vector3(0.0f, 90.0f, 180.0f);

	private Vector3 m_vVelocity;

	void Start()
	{
		Destroy(gameObject, _LifeTime);
	}

	void Update()
	{
		float dt = Time.deltaTime;

		m_vVelocity.y -= _Gravity * dt;
		transform.position += m_vVelocity * dt;
		transform.Rotate(_AngularSpeed * dt);
	}
}
