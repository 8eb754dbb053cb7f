/*
 * Scrolls textures of the object's material, each named in _Shifts, at its own speed in texture
 * units per second.
 */
using UnityEngine;
using System;

public class ZALNORIA_UniversalShifter : MonoBehaviour
{
	[Serializable]
	public class ShiftData
	{
		public string _TextureName = "_MainTex";
		public Vector2 _ShiftSpeed = Vector2.zero;

		[NonSerialized]
		public Vector2 _Offset = Vector2.zero;
	}

	public ShiftData[] _Shifts = new ShiftData[0];

	private Material m_coMaterial = null;

	void Awake()
	{
		m_coMaterial = renderer.material;
	}

	void Update()
	{
		for (int a = 0; a < _Shifts.Length; ++a)
		{
			ShiftData coShift = _Shifts[a];
			coShift._Offset += coShift._ShiftSpeed * Time.deltaTime;
			// Wrapping each offset into 0 to 1 gives the same tiling and keeps the value small, so
			// float precision holds over long play.
			coShift._Offset.x = Mathf.Repeat(coShift._Offset.x, 1.0f);
			coShift._Offset.y = Mathf.Repeat(coShift._Offset.y, 1.0f);
			m_coMaterial.SetTextureOffset(coShift._TextureName, coShift._Offset);
		}
	}
}
