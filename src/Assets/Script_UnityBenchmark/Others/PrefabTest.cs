/*
 * Spawns a copy of Prefab2 at a random point within 5 units of the origin every 0.4 seconds. While
 * the left mouse button is held, the main camera renders with shader sh. When no quality level is
 * selected, the target frame rate is set to -1.
 */
using UnityEngine;

public class PrefabTest : MonoBehaviour {

    public GameObject Prefab2;
    public Shader sh;
    float timer;

    private void Start()
    {
        if (QualityManager._Selected == null)
            Application.targetFrameRate = -1;
    }

	// Update is called once per frame
	void Update () {
	
        // timer starts at 0, so the first spawn happens on the first frame.
        timer-=Time.deltaTime;
        if (timer<0)
        {
            Vector3 pos = Random.insideUnitSphere*5;
            Instantiate(Prefab2, pos, Quaternion.identity);
            
            timer = 0.4f;
        }

        if (Input.GetMouseButtonDown(0))
            Camera.main.SetReplacementShader(sh, "");

        if (Input.GetMouseButtonUp(0))
            Camera.main.ResetReplacementShader();
	}

}
