/*
 * Plays the first clip of _Clips as a flipbook on a sprite sheet of _Columns by _Rows cells, by
 * setting the scale and offset of the material's main texture each frame.
 */
using UnityEngine;
using System;

public class ZALNORIA_SpriteAnimations : MonoBehaviour
{
	[Serializable]
	public class Clip
	{
		public int _FirstFrame = 0;
		public int _NumFrames = 1;
		public float _FrameTime = 0.1f;
		public bool _Loop = true;
	}

	public int _Columns = 1;
	public int _Rows = 1;
	public Clip[] _Clips = new Clip[] { new Clip() };

	private Material m_coMaterial = null;
	private int m_nFrame = 0;
	private float m_fTimer = 0.0f;

	void Awake()
	{
		m_coMaterial = renderer.material;

		ShowFrame();
	}

	void Update()
	{
		Clip coClip = _Clips[0];

		// A zero or negative frame time would keep the while loop below from ever ending, so the
		// current frame is kept instead.
		if (coClip._FrameTime <= 0.0f)
		{
			return;
		}

		m_fTimer += Time.deltaTime;

		while (m_fTimer >= coClip._FrameTime)
		{
			m_fTimer -= coClip._FrameTime;

			if (m_nFrame + 1 < coClip._NumFrames)
			{
				++m_nFrame;
			}
			else if (coClip._Loop)
			{
				m_nFrame = 0;
			}
		}

		ShowFrame();
	}

	private void ShowFrame()
	{
		int nCell = _Clips[0]._FirstFrame + m_nFrame;
		Vector2 vScale = new Vector2(1.0f / _Columns, 1.0f / _Rows);

		m_coMaterial.SetTextureScale("_MainTex", vScale);
		// Cells count left to right from the top row: with 4 columns, 2 rows and cell 5, the scale
		// is (0.25, 0.5) and the offset is (0.25, 0).
		m_coMaterial.SetTextureOffset("_MainTex", new Vector2((nCell % _Columns) * vScale.x, 1.0f - ((nCell / _Columns) % _Rows + 1) * vScale.y));
	}
}
