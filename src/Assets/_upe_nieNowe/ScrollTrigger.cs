/*
 * Activates a list of objects once, when the game camera's z reaches this object's box collider
 * front face, then disables itself.
 */
using UnityEngine;

public class ScrollTrigger : MonoBehaviour
{

	public GameObject[] activateOnEnter;

	private Vector3 position;

	// Use this for initialization
	void Awake()
	{
		position = transform.position;

		BoxCollider col = gameObject.GetComponent<BoxCollider>();

		if (col)
		{
			// Moves the trigger point back by half the scaled box depth: z 100, size 10, scale 1
			// gives 95.
			position.z -= col.size.z * 0.5f * transform.lossyScale.z;
		}

	}

	// Update is called once per frame
	void Update()
	{
		if (GameCamera.singleton.Position.z >= position.z)
		{
			ActivateObjects(activateOnEnter);
			enabled = false;
		}
	}

	void ActivateObjects(GameObject[] gameObjects)
	{
		foreach (GameObject go in gameObjects)
		{
			if (go)
			{
				go.SetActive(true);
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawLine(transform.position, transform.position + Vector3.up * 10);
	}
}
