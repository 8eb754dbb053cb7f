/*
 * Drops the last five characters of Application.dataPath, cuts at the last remaining slash and
 * appends a slash.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
	public static string GetMasterPath(){
		string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		path = path.Substring(0, path.LastIndexOf('/'));
		path += "/";
		return path;
	}
}
