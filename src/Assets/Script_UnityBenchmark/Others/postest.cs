/*
 * Stress test that spawns 5000 copies of item within 100 units of the origin. Each frame, it
 * reassigns the position of the first no of them to itself. Two buttons change no by 10.
 */
using UnityEngine;

public class postest : MonoBehaviour {

	// Use this for initialization
    public GameObject item;

    Transform[] aa;

    private int no = 5000;

	void Start () 
    {
        if (QualityManager._Selected == null)
            Application.targetFrameRate = -1;

        aa = new Transform[ 5000 ];
        for ( int i = 0 ; i != 5000 ; i++ )
        {
            aa[ i ] = ((GameObject)Instantiate(item, Random.insideUnitSphere*100, Quaternion.identity)).transform;
            // Names are zero-padded to five digits; for example, index 42 becomes "x 00042".
            aa[ i ].name = "x " + i.ToString("00000");
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        for ( int i = 0 ; i != no ; i++ )
        {
            aa[ i ].position = aa[ i ].position;
        }
	}

    void OnGUI()
    {
        if (GUI.Button(new Rect(10,10,200,200), ""+no+" + "))
        {
            no+=10;
        }
        if (GUI.Button(new Rect(10,220,200,200), ""+no+" - "))
        {
            no-=10;
        }

        // The clamp runs after both buttons, so no never exceeds the array length; before Start,
        // aa is null and no clamps to 0.
        no = Mathf.Clamp(no, 0, aa != null ? aa.Length : 0);
    }
}
