/*
 * Debug GUI with four buttons across the top of the screen. Two buttons have empty handlers. The
 * other two subtract or add 100 to SaveGame's current collected star count.
 */
using UnityEngine;

public class TestScryt : MonoBehaviour
{
    public DialogStartMenu _DlgStartMenu;
    
	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}


    void OnGUI ()
    {
        if (GUI.Button(new Rect(0, 0, 100, 50), "RemovePlane"))
        {
        }
        if (GUI.Button(new Rect(150, 0, 100, 50), "AddPlane"))
        {
        }


        if (GUI.Button(new Rect(300, 0, 100, 50), "Remove 100"))
        {
            SaveGame.CurrentNumCollectedStars -= 100;
        }
        if (GUI.Button(new Rect(450, 0, 100, 50), "Add 100"))
        {
            SaveGame.CurrentNumCollectedStars += 100;
        }
    }
}
