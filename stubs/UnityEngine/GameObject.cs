// Stands in for the Unity engine: GameObject, the holder of components, with activation, tags and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_inScene;
		internal bool m_dontDestroyOnLoad;
		Transform m_transform;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			if (components != null)
			{
				foreach (Type t in components)
				{
					AddComponent(t);
				}
			}
		}

		// inScene false: a GameObject that lives outside the scene (a prefab, or a copy being built).
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_transform = new Transform();
			AttachComponent(m_transform);
			if (inScene)
			{
				SceneState.AddHierarchy(this);
			}
		}

		internal void AttachComponent(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public int layer
		{
			get { return m_layer; }
			set
			{
				if (value < 0 || value > 31)
				{
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
					return;
				}
				m_layer = value;
			}
		}

		public string tag
		{
			get { return m_tag; }
			// Any non-empty string is taken here, while Unity rejects a tag that is not defined in
			// the project.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			// An undefined tag just gives false here, whereas Unity reports an error for it.
			return m_tag == tag;
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				return m_inScene && !m_destroyed && IsActiveChain();
			}
		}

		// This object and all its parents have activeSelf set (for a prefab too, which is not in the scene).
		bool IsActiveChain()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.m_activeSelf)
				{
					return false;
				}
			}
			return true;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive)
			{
				SceneState.ActivationChanged(this, isActive);
			}
		}

		// ---- shortcut properties ----

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (m_destroyed)
			{
				return null;
			}
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				AddRequired(req.m_Type0);
				AddRequired(req.m_Type1);
				AddRequired(req.m_Type2);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			if (activeInHierarchy)
			{
				SceneState.AwakeAndEnable(c);
			}
			return c;
		}

		void AddRequired(Type t)
		{
			if (t != null && GetComponent(t) == null)
			{
				if (t.IsAbstract)
				{
					Debug.LogError("Required component " + t.Name + " is abstract and cannot be added.");
					return;
				}
				AddComponent(t);
			}
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)FindComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			return FindComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		internal Component GetComponentInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			CollectComponents(type, true, false, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectComponents(typeof(T), true, includeInactive, list);
			return list.ToArray();
		}

		// Depth first, this object first. Inactive objects (and their children) are skipped unless includeInactive.
		internal void CollectComponents<T>(Type type, bool children, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !IsActiveChain())
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					list.Add((T)(object)c);
				}
			}
			if (children)
			{
				foreach (Transform child in m_transform.m_children.ToArray())
				{
					child.m_gameObject.CollectComponents(type, true, includeInactive, list);
				}
			}
		}

		// ---- messages ----

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SampleAnimation(AnimationClip animation, float time)
		{
			// Nothing is animated on the stand-in: the pose stays as it is.
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			return SceneState.FindByPath(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in SceneState.ObjectsSnapshot())
			{
				if (go.activeInHierarchy && go.m_tag == tag)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Unity gives Capsule and Cylinder a CapsuleCollider and Plane and Quad a
			// MeshCollider, but this stub gives them a BoxCollider. Unity also sets the
			// primitive's mesh, which this stub leaves unset on the MeshFilter.
			switch (type)
			{
				case PrimitiveType.Sphere:
					go.AddComponent<SphereCollider>();
					break;
				case PrimitiveType.Quad:
				case PrimitiveType.Plane:
				case PrimitiveType.Cube:
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder:
					go.AddComponent<BoxCollider>();
					break;
			}
			return go;
		}
	}
}
