// Stands in for the Unity engine: Camera and its setting enums (CameraClearFlags, DepthTextureMode, RenderingPath, TransparencySortMode).
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Nothing = 4
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Orthographic = 2
	}

	/// <summary>
	/// A view of the scene. Nothing is drawn; the camera keeps its settings and does the engine's projection math:
	/// eye space looks down -Z of an unscaled copy of the transform, the viewport runs from (0, 0) at the bottom left
	/// to (1, 1), screen points are in pixels of Screen (or of the target texture) and their z is the depth in world
	/// units in front of the camera.
	/// </summary>
	public class Camera : Behaviour
	{
		private float m_fFieldOfView = 60f;
		private float m_fNearClipPlane = 0.3f;
		private float m_fFarClipPlane = 1000f;
		private float m_fOrthographicSize = 5f;
		private bool m_bOrthographic;
		private float m_fAspect;
		private bool m_bAspectSet;
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public float fieldOfView
		{
			get { return m_fFieldOfView; }
			set { m_fFieldOfView = value; }
		}

		public float nearClipPlane
		{
			get { return m_fNearClipPlane; }
			set { m_fNearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_fFarClipPlane; }
			set { m_fFarClipPlane = value; }
		}

		public float orthographicSize
		{
			get { return m_fOrthographicSize; }
			set { m_fOrthographicSize = value; }
		}

		public bool orthographic
		{
			get { return m_bOrthographic; }
			set { m_bOrthographic = value; }
		}

		/// <summary>The old name of orthographic.</summary>
		public bool isOrthoGraphic
		{
			get { return m_bOrthographic; }
		}

		/// <summary>Width over height: the pixel rect's unless set; ResetAspect goes back to that.</summary>
		public float aspect
		{
			get
			{
				if (m_bAspectSet)
				{
					return m_fAspect;
				}
				Rect rcPixels = pixelRect;
				return rcPixels.height > 0f ? rcPixels.width / rcPixels.height : 1f;
			}
			set
			{
				m_fAspect = value;
				m_bAspectSet = true;
			}
		}

		public void ResetAspect()
		{
			m_bAspectSet = false;
		}

		/// <summary>The part of the screen the camera draws to, normalized to [0, 1].</summary>
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		/// <summary>The part of the screen (or target texture) the camera draws to, in pixels.</summary>
		public Rect pixelRect
		{
			get
			{
				float fWidth = Screen.width;
				float fHeight = Screen.height;
				RenderTexture coTarget = targetTexture;
				if (coTarget != null)
				{
					fWidth = coTarget.width;
					fHeight = coTarget.height;
				}
				float fXMin = Mathf.Clamp01(m_Rect.xMin);
				float fYMin = Mathf.Clamp01(m_Rect.yMin);
				float fXMax = Mathf.Clamp01(m_Rect.xMax);
				float fYMax = Mathf.Clamp01(m_Rect.yMax);
				return new Rect(fXMin * fWidth, fYMin * fHeight, Math.Max(0f, fXMax - fXMin) * fWidth, Math.Max(0f, fYMax - fYMin) * fHeight);
			}
		}

		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; } = DepthTextureMode.None;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public TransparencySortMode transparencySortMode { get; set; } = TransparencySortMode.Default;
		public bool useOcclusionCulling { get; set; } = true;

		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera coCamera in Object.FindObjectsOfType<Camera>())
				{
					if (coCamera.enabled && coCamera.CompareTag("MainCamera"))
					{
						return coCamera;
					}
				}
				return null;
			}
		}

		/// <summary>The camera being rendered: nothing is rendered here, so it is always the main camera.</summary>
		public static Camera current
		{
			get { return main; }
		}

		/// <summary>Nothing is drawn.</summary>
		public void Render()
		{
		}

		/// <summary>Nothing is drawn, so there is no shader to replace.</summary>
		public void SetReplacementShader(Shader shader, string replacementTag)
		{
		}

		/// <summary>
		/// Empty, while Unity's drops the shader given to SetReplacementShader; here none is ever
		/// kept, so there is nothing to drop.
		/// </summary>
		public void ResetReplacementShader()
		{
		}

		/// <summary>Perspective from fieldOfView and aspect, or orthographic from orthographicSize and aspect.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_bOrthographic)
				{
					float fHalfWidth = m_fOrthographicSize * aspect;
					return Matrix4x4.Ortho(-fHalfWidth, fHalfWidth, -m_fOrthographicSize, m_fOrthographicSize, m_fNearClipPlane, m_fFarClipPlane);
				}
				return Matrix4x4.Perspective(m_fFieldOfView, aspect, m_fNearClipPlane, m_fFarClipPlane);
			}
		}

		/// <summary>World to eye space: the inverse of the unscaled transform, with Z flipped so the camera looks down -Z.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Transform coTransform = transform;
				Matrix4x4 mCameraToWorld = Matrix4x4.TRS(coTransform.position, coTransform.rotation, Vector3.one);
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * mCameraToWorld.inverse;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Matrix4x4 mView = worldToCameraMatrix;
			Vector3 vEye = mView.MultiplyPoint3x4(position);
			Vector4 vClip = projectionMatrix * new Vector4(vEye.x, vEye.y, vEye.z, 1f);
			float fW = vClip.w;
			if (Math.Abs(fW) < 1e-12f)
			{
				fW = 1e-12f;
			}
			return new Vector3((vClip.x / fW + 1f) * 0.5f, (vClip.y / fW + 1f) * 0.5f, -vEye.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>The world point at the viewport point and z world units in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 vNear;
			Vector3 vFar;
			ViewportToNearFar(position, out vNear, out vFar);
			float fDepthRange = m_fFarClipPlane - m_fNearClipPlane;
			if (Math.Abs(fDepthRange) < 1e-12f)
			{
				return vNear;
			}
			float t = (position.z - m_fNearClipPlane) / fDepthRange;
			return vNear + (vFar - vNear) * t;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		/// <summary>The ray from the near plane through the screen point (pixels; z is ignored).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 vNear;
			Vector3 vFar;
			ViewportToNearFar(position, out vNear, out vFar);
			return new Ray(vNear, vFar - vNear);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect rcPixels = pixelRect;
			return new Vector3(rcPixels.x + position.x * rcPixels.width, rcPixels.y + position.y * rcPixels.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect rcPixels = pixelRect;
			float fX = rcPixels.width > 0f ? (position.x - rcPixels.x) / rcPixels.width : 0f;
			float fY = rcPixels.height > 0f ? (position.y - rcPixels.y) / rcPixels.height : 0f;
			return new Vector3(fX, fY, position.z);
		}

		/// <summary>The world points on the near and far planes under a viewport point.</summary>
		private void ViewportToNearFar(Vector3 vViewport, out Vector3 vNear, out Vector3 vFar)
		{
			Matrix4x4 mClipToWorld = (projectionMatrix * worldToCameraMatrix).inverse;
			float fX = vViewport.x * 2f - 1f;
			float fY = vViewport.y * 2f - 1f;
			vNear = mClipToWorld.MultiplyPoint(new Vector3(fX, fY, -1f));
			vFar = mClipToWorld.MultiplyPoint(new Vector3(fX, fY, 1f));
		}
	}
}
