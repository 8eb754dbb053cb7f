// Stands in for the Unity engine: GUI, GUILayout, GUILayoutOption and GUITexture (the immediate-mode GUI draws nothing and nothing is ever clicked).
using System;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Kind
		{
			Width,
			Height
		}

		internal readonly Kind m_Kind;
		internal readonly float m_fValue;

		internal GUILayoutOption(Kind kind, float value)
		{
			m_Kind = kind;
			m_fValue = value;
		}
	}

	public class GUI
	{
		static Matrix4x4 s_Matrix = Matrix4x4.identity;

		public static Matrix4x4 matrix
		{
			get { return s_Matrix; }
			set { s_Matrix = value; }
		}

		internal static void Reset()
		{
			s_Matrix = Matrix4x4.identity;
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void Label(Rect position, string text)
		{
		}
	}

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(GUILayoutOption.Kind.Width, width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(GUILayoutOption.Kind.Height, height);
		}

		/// <summary>
		/// This stub does not pair or check Begin and End calls; in Unity, unbalanced layout areas
		/// or groups raise GUI errors.
		/// </summary>
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static void Space(float pixels)
		{
		}
	}

	public sealed class GUITexture : Behaviour
	{
		Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
