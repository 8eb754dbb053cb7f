/*
 * GUI counter that shows x with plus and minus buttons, and keeps x between 0 and 100000 after
 * each draw.
 */
using UnityEngine;

public class stringtest : MonoBehaviour {

    int x=0;

	// Use this for initialization
	void Start () {
	
	}


    void OnGUI()
    {
        GUILayout.BeginVertical();
        GUILayout.Label("x = "+x);
        if (GUILayout.Button("+")) x++;
        if (GUILayout.Button("-")) x--;

        x = Mathf.Clamp(x, 0, 100000);

        GUILayout.EndVertical();
    }
}
