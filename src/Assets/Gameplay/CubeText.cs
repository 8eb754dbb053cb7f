/*
 * Sets the text of the object's TextMesh to the given string.
 */
using UnityEngine;

public class CubeText : MonoBehaviour
{
	public void Generate(string strText)
	{
		GetComponent<TextMesh>().text = strText;
	}
}
