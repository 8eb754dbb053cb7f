// Stands in for GoKit's GoEaseType and its easing equations (the eases the game asks for).
using System;

/// <summary>
/// GoKit's GoEaseType also has SineIn, QuadInOut and more.
/// </summary>
public enum GoEaseType
{
	Linear,
	SineOut,
	QuadIn,
	QuadOut,
	CubicIn,
	CubicOut,
	CubicInOut,
	ElasticOut
}

/// <summary>Maps a tween's time (0 to 1) to its progress; ElasticOut overshoots before it settles at 1.</summary>
internal static class GoEase
{
	public static float Evaluate(GoEaseType eEase, float t)
	{
		switch (eEase)
		{
			case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI * 0.5);
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return t * (2f - t);
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut:
			{
				float u = t - 1f;
				return u * u * u + 1f;
			}
			case GoEaseType.CubicInOut:
			{
				if (t < 0.5f)
				{
					return 4f * t * t * t;
				}
				float u = 2f * t - 2f;
				return 0.5f * u * u * u + 1f;
			}
			case GoEaseType.ElasticOut:
			{
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				const double PERIOD = 0.3;
				return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t - PERIOD / 4.0) * (2.0 * Math.PI) / PERIOD) + 1.0);
			}
			default: return t;
		}
	}
}
