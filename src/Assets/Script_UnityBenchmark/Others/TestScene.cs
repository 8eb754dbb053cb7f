/*
 * Lets a tester add and remove instances of three prefabs from an on-screen panel, and optionally
 * spin one kind every frame. Each row shows a count and has plus and minus buttons. Every list
 * holds only the instances it spawned, and removal always takes the newest one first. Update
 * rotates only the DPrefab instances, and only while animate is on.
 */
using UnityEngine;
using System.Collections.Generic;

// Stress test for when a ton of objects, each with a few materials,
// are visible. Just crank up the counters to make the test
// less GPU bound.

public class TestScene : MonoBehaviour {
    
    public GameObject DPrefab;
    public GameObject TPrefab;
    public GameObject T2Prefab;

    bool animate = false;
    
    /// <summary>
    /// Each list tracks the instances made from its matching prefab; its Count is the number
    /// displayed, and removals take from its end.
    /// </summary>
    List<GameObject> Dlist = new List<GameObject>();
    List<GameObject> Tlist = new List<GameObject>();
    List<GameObject> T2list = new List<GameObject>();

    // Use this for initialization
    void Start () {
        if (QualityManager._Selected == null)
            Application.targetFrameRate = -1;
    }
    
    // Update is called once per frame
    void Update () {
        
        if (animate) {
            for(int i=0;i!=Dlist.Count;i++)
            {
                // Each object turns 0.1, 0.2 and 0.3 degrees per frame around x, y and z, so the
                // spin speed follows the frame rate.
                Dlist[i].transform.Rotate(0.1f*1, 0.1f*2, 0.1f*3);
            }
        }
        
    }
    
    void OnGUI () {
        
        // Double font size!
        GUI.matrix = Matrix4x4.Scale (Vector3.one*2);
        // All layout below is drawn under the doubled matrix, so each 100-pixel space covers 200
        // screen pixels.
        GUILayout.BeginVertical();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Diffuse Object = "+Dlist.Count);
        GUILayout.Space(100);
        if (GUILayout.Button ("++++++")) {
            // Each click adds ten diffuse objects, each placed within 3 units of the origin and
            // facing a random direction.
            for (int i=0;i!=10;i++) {
                GameObject go = (GameObject)Instantiate (DPrefab);
                go.transform.position = Random.insideUnitSphere*3;
                go.transform.rotation = Quaternion.LookRotation (Random.onUnitSphere);
                
                Dlist.Add (go);
            }
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button ("------")) {
            for (int i = 0; i != 10; i++)
            {
                // Checking inside the loop lets a click with fewer than ten objects clear what is
                // left; for example, with 4 objects four passes remove them and six do nothing.
                if (Dlist.Count > 0)
                {
                    Destroy(Dlist[Dlist.Count - 1]);
                    Dlist.RemoveAt(Dlist.Count - 1);
                }
            }
        }
        GUILayout.Space(100);
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Transparent Object = "+Tlist.Count);
        GUILayout.Space(100);
        if (GUILayout.Button ("++++++")){
            
            // Transparent objects are added one per click at the prefab's own position, spun
            // around z by a random angle from 0 to 1000 degrees.
            GameObject go = (GameObject)Instantiate(TPrefab);
            go.transform.rotation = Quaternion.AngleAxis(Random.value*1000, Vector3.forward);
            
            Tlist.Add(go);
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button ("------")) {
            
            // Removes only the newest object and does nothing when the list is empty.
            if (Tlist.Count > 0) {
                Destroy (Tlist [Tlist.Count - 1]);
                Tlist.RemoveAt (Tlist.Count - 1);
            }
        }
        GUILayout.Space(100);
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Transparent2 Object = "+T2list.Count);
        GUILayout.Space(100);
        if (GUILayout.Button ("++++++")){
            
            GameObject go = (GameObject)Instantiate(T2Prefab);
            go.transform.rotation = Quaternion.AngleAxis(Random.value*1000, Vector3.forward);
            
            T2list.Add(go);
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button ("------")) {
            
            if (T2list.Count > 0) {
                Destroy (T2list [T2list.Count - 1]);
                T2list.RemoveAt (T2list.Count - 1);
            }
        }
        GUILayout.Space(100);
        GUILayout.EndHorizontal();
        
        
        GUILayout.BeginHorizontal();
        // Flips animate, which Update reads to decide whether to rotate the diffuse objects.
        if (GUILayout.Button ("Animate")) {
            animate = !animate;
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
        
    }
}
