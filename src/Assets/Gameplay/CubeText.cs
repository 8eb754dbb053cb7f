using UnityEngine;

// The text of a popup ("+100"): Generate lays the string out in the TextMesh of the object.
public class CubeText : MonoBehaviour
{
	public void Generate(string strText)
	{
		GetComponent<TextMesh>().text = strText;
	}
}
