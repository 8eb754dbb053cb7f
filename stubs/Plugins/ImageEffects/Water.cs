// Stands in for Unity's standard Water: holds the wave scale and speed that the game sets; nothing is drawn.
using UnityEngine;

public class Water : MonoBehaviour
{
	public Vector4 m_WaveScale;
	public Vector4 m_WaveSpeed;
}
