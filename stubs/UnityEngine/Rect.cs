// Stands in for the Unity engine: Rect.
namespace UnityEngine
{
	/// <summary>An axis-aligned rectangle: position (x, y) and size (width, height).</summary>
	public struct Rect
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float left, float top, float width, float height)
		{
			m_XMin = left;
			m_YMin = top;
			m_Width = width;
			m_Height = height;
		}

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 position
		{
			get { return new Vector2(m_XMin, m_YMin); }
			set
			{
				m_XMin = value.x;
				m_YMin = value.y;
			}
		}

		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
			set
			{
				m_XMin = value.x - m_Width / 2f;
				m_YMin = value.y - m_Height / 2f;
			}
		}

		/// <summary>The left edge; setting it keeps the right edge in place.</summary>
		public float xMin
		{
			get { return m_XMin; }
			set
			{
				float fOldXMax = xMax;
				m_XMin = value;
				m_Width = fOldXMax - m_XMin;
			}
		}

		/// <summary>The bottom edge; setting it keeps the top edge in place.</summary>
		public float yMin
		{
			get { return m_YMin; }
			set
			{
				float fOldYMax = yMax;
				m_YMin = value;
				m_Height = fOldYMax - m_YMin;
			}
		}

		/// <summary>The right edge; setting it keeps the left edge in place.</summary>
		public float xMax
		{
			get { return m_Width + m_XMin; }
			set { m_Width = value - m_XMin; }
		}

		/// <summary>The top edge; setting it keeps the bottom edge in place.</summary>
		public float yMax
		{
			get { return m_Height + m_YMin; }
			set { m_Height = value - m_YMin; }
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
