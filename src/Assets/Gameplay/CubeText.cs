using UnityEngine;

// The text of a popup ("+100"): Generate lays the string out in the TextMesh of the object.
public class CubeText : MonoBehaviour
{
	private string m_strText = string.Empty;

	public void Generate(string strText)
	{
		m_strText = strText != null ? strText : string.Empty;

		TextMesh coTextMesh = GetComponent<TextMesh>();

		if (coTextMesh != null)
		{
			coTextMesh.text = m_strText;
		}
	}
}
