/*
 * Tilts the object about its local forward axis by its smoothed horizontal velocity, measured each
 * frame from the change in world position, scaled by Przechyl and clamped to ±MaxPrzechyl degrees.
 */
using UnityEngine;

public class GlobalPositionPrzechyl : MonoBehaviour {

    public float Przechyl = 50f;
    public float MaxPrzechyl = 15f;

    Vector3 delta;
	// Use this for initialization
	void Start () 
    {
        prev_pos = transform.position;
	}

    Vector3 prev_pos;
	
	// Update is called once per frame
	void Update () 
    {
        if (Time.deltaTime > 0.001f)
        {
            // Previous minus current position, so this points opposite to the movement direction.
            Vector3 curr_vel = (prev_pos - transform.position) * (1.0f / Time.deltaTime);

            delta = Vector3.Lerp(delta, curr_vel, 1.0f * Time.deltaTime);
            transform.localRotation = Quaternion.AngleAxis(Mathf.Clamp(delta.x * Przechyl, -MaxPrzechyl, MaxPrzechyl), Vector3.forward);
            prev_pos = transform.position;
        }
	}
}
