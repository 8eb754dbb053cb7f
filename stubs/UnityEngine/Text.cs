// Stands in for the Unity engine: TextMesh, Font, CharacterInfo and the text anchors (no glyph is drawn; the text and its settings are held).
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
	}

	public sealed class Font : Object
	{
		Material m_Material;
		CharacterInfo[] m_CharacterInfo = new CharacterInfo[0];

		// A font made without its art has a material and a (blank) atlas texture of its own, as every font asset has.
		public Font()
		{
			m_Material = new Material(Shader.Find("GUI/Text Shader"));
			m_Material.name = "Font Material";
			m_Material.mainTexture = new Texture2D(8, 8);
		}

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public CharacterInfo[] characterInfo
		{
			get { return m_CharacterInfo; }
			set { m_CharacterInfo = value ?? new CharacterInfo[0]; }
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		// The size, in pixels, of a font whose size is not set, and a glyph's mean width to its height.
		const float DefaultFontSize = 13f;
		const float GlyphAspect = 0.55f;

		string m_strText = "";
		Font m_Font;
		int m_nFontSize;
		float m_fCharacterSize = 1f;
		float m_fLineSpacing = 1f;
		TextAnchor m_Anchor = TextAnchor.UpperLeft;
		Color m_Color = Color.white;

		public string text
		{
			get { return m_strText; }
			set { m_strText = value ?? ""; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_nFontSize; }
			set { m_nFontSize = value; }
		}

		public float characterSize
		{
			get { return m_fCharacterSize; }
			set { m_fCharacterSize = value; }
		}

		public float lineSpacing
		{
			get { return m_fLineSpacing; }
			set { m_fLineSpacing = value; }
		}

		public TextAnchor anchor
		{
			get { return m_Anchor; }
			set { m_Anchor = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		// The box the text would fill, in local space, placed by its anchor: a tenth of a unit to a font pixel, times characterSize
		// (so that layout code that measures renderer.bounds gets a size that grows with the text).
		internal Bounds LocalBounds()
		{
			string[] lines = m_strText.Split('\n');
			int nLongest = 0;
			foreach (string line in lines)
			{
				nLongest = Math.Max(nLongest, line.TrimEnd('\r').Length);
			}
			float fLineHeight = m_fCharacterSize * 0.1f * (m_nFontSize > 0 ? m_nFontSize : DefaultFontSize);
			// Every character counts as the same width here, whatever its glyph, while Unity sizes
			// the text from the font's glyph metrics.
			float fWidth = nLongest * fLineHeight * GlyphAspect;
			float fHeight = nLongest == 0 ? 0f : fLineHeight * (1f + (lines.Length - 1) * m_fLineSpacing);

			int nColumn = (int)m_Anchor % 3;
			int nRow = (int)m_Anchor / 3;
			float fCenterX = nColumn == 0 ? fWidth * 0.5f : (nColumn == 1 ? 0f : -fWidth * 0.5f);
			float fCenterY = nRow == 0 ? -fHeight * 0.5f : (nRow == 1 ? 0f : fHeight * 0.5f);
			return new Bounds(new Vector3(fCenterX, fCenterY, 0f), new Vector3(fWidth, fHeight, 0f));
		}
	}
}
