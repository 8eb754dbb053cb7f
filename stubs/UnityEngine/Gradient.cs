// Stands in for the Unity engine: Gradient, GradientColorKey and GradientAlphaKey.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	/// <summary>
	/// Colours over [0, 1]: the colour keys give RGB and the alpha keys give alpha, each blended linearly between
	/// its neighbouring keys and held beyond the first and last. A new gradient is opaque white throughout.
	/// </summary>
	public class Gradient
	{
		private GradientColorKey[] m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color coColor = Color.white;
			int nColors = m_ColorKeys.Length;
			if (nColors > 0)
			{
				int nRight = 0;
				while (nRight < nColors && m_ColorKeys[nRight].time < time)
				{
					nRight++;
				}
				if (nRight == 0)
				{
					coColor = m_ColorKeys[0].color;
				}
				else if (nRight == nColors)
				{
					coColor = m_ColorKeys[nColors - 1].color;
				}
				else
				{
					GradientColorKey coFrom = m_ColorKeys[nRight - 1];
					GradientColorKey coTo = m_ColorKeys[nRight];
					coColor = Color.Lerp(coFrom.color, coTo.color, Fraction(coFrom.time, coTo.time, time));
				}
			}
			float fAlpha = 1f;
			int nAlphas = m_AlphaKeys.Length;
			if (nAlphas > 0)
			{
				int nRight = 0;
				while (nRight < nAlphas && m_AlphaKeys[nRight].time < time)
				{
					nRight++;
				}
				if (nRight == 0)
				{
					fAlpha = m_AlphaKeys[0].alpha;
				}
				else if (nRight == nAlphas)
				{
					fAlpha = m_AlphaKeys[nAlphas - 1].alpha;
				}
				else
				{
					GradientAlphaKey coFrom = m_AlphaKeys[nRight - 1];
					GradientAlphaKey coTo = m_AlphaKeys[nRight];
					fAlpha = Mathf.Lerp(coFrom.alpha, coTo.alpha, Fraction(coFrom.time, coTo.time, time));
				}
			}
			coColor.a = fAlpha;
			return coColor;
		}

		private static float Fraction(float fFrom, float fTo, float fTime)
		{
			return fTo > fFrom ? (fTime - fFrom) / (fTo - fFrom) : 1f;
		}
	}
}
