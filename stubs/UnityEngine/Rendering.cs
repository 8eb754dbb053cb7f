// Stands in for the Unity engine: Renderer and its kinds, Material, Shader, Sprite (nothing is drawn; what the game sets is held).
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly HashSet<string> s_Keywords = new HashSet<string>();
		static int s_nGlobalMaximumLOD = int.MaxValue;

		Shader(string name)
		{
			this.name = name;
		}

		public static int globalMaximumLOD
		{
			get { return s_nGlobalMaximumLOD; }
			set { s_nGlobalMaximumLOD = value; }
		}

		// Every name is found (the shaders are not here): the same name gives the same Shader.
		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				s_Shaders[name] = shader;
			}
			return shader;
		}

		internal static void Reset()
		{
			s_Keywords.Clear();
			s_nGlobalMaximumLOD = int.MaxValue;
		}

		public static void EnableKeyword(string keyword)
		{
			s_Keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			s_Keywords.Remove(keyword);
		}

		// Particle shaders tint with "_TintColor", the others colour with "_Color".
		internal bool IsParticleShader
		{
			get { return name.StartsWith("Particles/", StringComparison.Ordinal); }
		}
	}

	public class Material : Object
	{
		// The values per property name. They are never changed in place (each write makes a new map),
		// so a copy made by Instantiate or by the copy constructor can share them safely.
		ImmutableDictionary<string, Color> m_Colors = ImmutableDictionary<string, Color>.Empty;
		ImmutableDictionary<string, float> m_Floats = ImmutableDictionary<string, float>.Empty;
		ImmutableDictionary<string, Texture> m_Textures = ImmutableDictionary<string, Texture>.Empty;
		ImmutableDictionary<string, Vector2> m_Offsets = ImmutableDictionary<string, Vector2>.Empty;
		ImmutableDictionary<string, Vector2> m_Scales = ImmutableDictionary<string, Vector2>.Empty;
		ImmutableDictionary<string, Matrix4x4> m_Matrices = ImmutableDictionary<string, Matrix4x4>.Empty;

		Shader m_Shader;
		int m_nRenderQueue = -1;

		// The renderer whose `material` made this instance (see Renderer.material).
		internal Renderer m_InstanceOwner;

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		public Material(Material source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			name = source.name;
			m_Shader = source.m_Shader;
			m_nRenderQueue = source.m_nRenderQueue;
			m_Colors = source.m_Colors;
			m_Floats = source.m_Floats;
			m_Textures = source.m_Textures;
			m_Offsets = source.m_Offsets;
			m_Scales = source.m_Scales;
			m_Matrices = source.m_Matrices;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		// The shader's queue (Geometry, 2000) unless the material sets its own.
		public int renderQueue
		{
			get { return m_nRenderQueue >= 0 ? m_nRenderQueue : 2000; }
			set { m_nRenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		// True for what the material was given and for what its kind of shader has.
		public bool HasProperty(string propertyName)
		{
			if (m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName) || m_Matrices.ContainsKey(propertyName))
			{
				return true;
			}
			if (propertyName == "_MainTex")
			{
				return true;
			}
			bool bParticles = m_Shader != null && m_Shader.IsParticleShader;
			return bParticles ? propertyName == "_TintColor" : propertyName == "_Color";
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors = m_Colors.SetItem(propertyName, color);
		}

		// A colour never set reads as the shaders' default, white.
		public Color GetColor(string propertyName)
		{
			Color value;
			return m_Colors.TryGetValue(propertyName, out value) ? value : Color.white;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats = m_Floats.SetItem(propertyName, value);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures = m_Textures.SetItem(propertyName, texture);
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return m_Textures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_Offsets = m_Offsets.SetItem(propertyName, offset);
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 value;
			return m_Offsets.TryGetValue(propertyName, out value) ? value : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Scales = m_Scales.SetItem(propertyName, scale);
		}

		public void SetMatrix(string propertyName, Matrix4x4 matrix)
		{
			m_Matrices = m_Matrices.SetItem(propertyName, matrix);
		}
	}

	public class Renderer : Component
	{
		bool m_bEnabled = true;
		Material m_SharedMaterial;
		int m_nSortingOrder;

		public bool enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		// Seen while it is enabled on an active object (there is no camera culling on the stand-in).
		public bool isVisible
		{
			get { return m_bEnabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public int sortingOrder
		{
			get { return m_nSortingOrder; }
			set { m_nSortingOrder = value; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; }
		}

		// The first read makes this renderer its own copy of the shared material, as the engine does;
		// a renderer that has none gets a default one (the art is not here).
		public Material material
		{
			get
			{
				Material shared = m_SharedMaterial;
				if (shared == null)
				{
					shared = new Material(Shader.Find("Diffuse"));
					shared.name = "Default-Diffuse";
				}
				if (!ReferenceEquals(shared.m_InstanceOwner, this))
				{
					Material instance = new Material(shared);
					instance.name = shared.name + " (Instance)";
					instance.m_InstanceOwner = this;
					m_SharedMaterial = instance;
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; }
		}

		// World bounds of what it draws: the mesh of its MeshFilter, or its TextMesh's text; else a point at its position.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				if (t == null)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				Bounds local;
				if (!LocalBounds(out local))
				{
					return new Bounds(t.position, Vector3.zero);
				}
				Vector3 vMin = local.min;
				Vector3 vMax = local.max;
				Bounds world = new Bounds(t.TransformPoint(vMin), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? vMax.x : vMin.x, (i & 2) != 0 ? vMax.y : vMin.y, (i & 4) != 0 ? vMax.z : vMin.z);
					world.Encapsulate(t.TransformPoint(corner));
				}
				return world;
			}
		}

		internal virtual bool LocalBounds(out Bounds local)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null)
			{
				local = filter.sharedMesh.bounds;
				return true;
			}
			TextMesh text = GetComponent<TextMesh>();
			if (text != null)
			{
				local = text.LocalBounds();
				return true;
			}
			local = new Bounds(Vector3.zero, Vector3.zero);
			return false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// Holds its points; nothing is drawn.
	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Array.Resize(ref m_Positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		internal override bool LocalBounds(out Bounds local)
		{
			local = new Bounds(Vector3.zero, Vector3.zero);
			if (m_Positions.Length == 0)
			{
				return false;
			}
			// The points are in world space: bring them to local space so that `bounds` can place them back.
			Transform t = transform;
			local = new Bounds(t.InverseTransformPoint(m_Positions[0]), Vector3.zero);
			for (int i = 1; i < m_Positions.Length; i++)
			{
				local.Encapsulate(t.InverseTransformPoint(m_Positions[i]));
			}
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_TextureRect;

		// A sprite made without its art stands on a blank 64x64 texture of its own.
		public Sprite() : this(null, new Rect(0f, 0f, 64f, 64f))
		{
		}

		internal Sprite(Texture2D texture, Rect textureRect)
		{
			m_Texture = texture;
			m_TextureRect = textureRect;
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(Math.Max(1, (int)m_TextureRect.xMax), Math.Max(1, (int)m_TextureRect.yMax));
					m_Texture.name = name;
				}
				return m_Texture;
			}
		}

		public Rect textureRect
		{
			get { return m_TextureRect; }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		Sprite m_Sprite;
		Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		internal override bool LocalBounds(out Bounds local)
		{
			if (m_Sprite == null)
			{
				local = new Bounds(Vector3.zero, Vector3.zero);
				return false;
			}
			// A hundred pixels to the unit, centred, as sprites are imported by default.
			Rect rect = m_Sprite.textureRect;
			local = new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f));
			return true;
		}
	}
}
