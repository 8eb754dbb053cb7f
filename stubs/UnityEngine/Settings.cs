// Stands in for the Unity engine: QualitySettings, RenderSettings, SystemInfo, LightmapSettings, LightProbes and Light (held values; nothing is lit).
using System;

namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		// The engine's six standard levels, in the order the game's EditorQualityLevel names them.
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		const int DefaultLevel = 3;

		static int s_nLevel = -1;
		static int s_nMasterTextureLimit;

		// The player starts at the level kept in "UnityGraphicsQuality", as the standalone player does.
		public static int GetQualityLevel()
		{
			if (s_nLevel < 0)
			{
				s_nLevel = Mathf.Clamp(PlayerPrefs.GetInt("UnityGraphicsQuality", DefaultLevel), 0, s_Names.Length - 1);
			}
			return s_nLevel;
		}

		public static void SetQualityLevel(int index)
		{
			s_nLevel = Mathf.Clamp(index, 0, s_Names.Length - 1);
		}

		public static int masterTextureLimit
		{
			get { return s_nMasterTextureLimit; }
			set { s_nMasterTextureLimit = value; }
		}

		internal static void Reset()
		{
			s_nLevel = -1;
			s_nMasterTextureLimit = 0;
		}
	}

	public sealed class RenderSettings : Object
	{
		static bool s_bFog;
		static Color s_FogColor;
		static float s_fFogStartDistance;
		static float s_fFogEndDistance;
		static Color s_AmbientLight;

		static RenderSettings()
		{
			Reset();
		}

		// The engine's defaults for a new scene.
		internal static void Reset()
		{
			s_bFog = false;
			s_FogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			s_fFogStartDistance = 0f;
			s_fFogEndDistance = 300f;
			s_AmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		}

		public static bool fog
		{
			get { return s_bFog; }
			set { s_bFog = value; }
		}

		public static Color fogColor
		{
			get { return s_FogColor; }
			set { s_FogColor = value; }
		}

		public static float fogStartDistance
		{
			get { return s_fFogStartDistance; }
			set { s_fFogStartDistance = value; }
		}

		public static float fogEndDistance
		{
			get { return s_fFogEndDistance; }
			set { s_fFogEndDistance = value; }
		}

		public static Color ambientLight
		{
			get { return s_AmbientLight; }
			set { s_AmbientLight = value; }
		}
	}

	public sealed class SystemInfo
	{
		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string graphicsDeviceName
		{
			get { return "Stand-in Graphics Device"; }
		}

		// A desktop player cannot tell the fill rate: -1, as the engine gives there.
		public static int graphicsPixelFillrate
		{
			get { return -1; }
		}

		public static bool supportsImageEffects
		{
			get { return true; }
		}
	}

	// Baked light probes: the stand-in has none baked, so an empty set.
	public sealed class LightProbes : Object
	{
		Vector3[] m_Positions = new Vector3[0];
		float[] m_Coefficients = new float[0];

		internal LightProbes()
		{
		}

		public Vector3[] positions
		{
			get { return m_Positions; }
		}

		public float[] coefficients
		{
			get { return m_Coefficients; }
			set { m_Coefficients = value ?? new float[0]; }
		}

		public int count
		{
			get { return m_Positions.Length; }
		}
	}

	public sealed class LightmapSettings : Object
	{
		static LightProbes s_LightProbes = new LightProbes();

		public static LightProbes lightProbes
		{
			get { return s_LightProbes; }
			set { s_LightProbes = value; }
		}

		internal static void Reset()
		{
			s_LightProbes = new LightProbes();
		}
	}

	public sealed class Light : Behaviour
	{
	}

	// The engine-wide settings and states held by the stand-in's holders, for Engine.Reset to put back to a fresh start.
	internal static class HolderSettings
	{
		internal static void Reset()
		{
			AudioListener.Reset();
			Shader.Reset();
			QualitySettings.Reset();
			RenderSettings.Reset();
			LightmapSettings.Reset();
			RenderTexture.Reset();
			GUI.Reset();
			Gizmos.Reset();
		}
	}
}
