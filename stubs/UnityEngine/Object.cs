// Stands in for the Unity engine: Object, the base of everything the engine holds (equality with destroyed objects, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		static int s_nextInstanceID = 1;

		string m_name = "";
		int m_instanceID;
		internal bool m_destroyed;
		internal bool m_destroyPending;

		public Object()
		{
			m_instanceID = s_nextInstanceID++;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName()
		{
			return m_name;
		}

		internal virtual void SetName(string value)
		{
			m_name = value ?? "";
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && !ReferenceEquals(other, null))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null);
			bool yNull = ReferenceEquals(y, null);
			if (xNull && yNull)
			{
				return true;
			}
			if (yNull)
			{
				return !IsAlive(x);
			}
			if (xNull)
			{
				return !IsAlive(y);
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return CloneObject(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return CloneObject(original, true, position, rotation);
		}

		static Object CloneObject(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null)
			{
				go = comp.gameObject;
			}
			if (go == null)
			{
				// MemberwiseClone copies field by field, so a reference field of the copy, such as
				// an array or a list, points to the same object as the original's; the engine
				// instead serializes and deserializes the object, which gives the copy its own
				// arrays and lists.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_instanceID = s_nextInstanceID++;
				copy.m_destroyPending = false;
				copy.m_name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = ObjectCloner.CloneHierarchy(go);
			GameObject rootCopy = (GameObject)map[go];
			rootCopy.name = go.name + "(Clone)";
			if (place)
			{
				rootCopy.transform.localPosition = position;
				rootCopy.transform.localRotation = rotation;
			}
			SceneState.AddHierarchy(rootCopy);
			if (comp != null)
			{
				return (Object)map[comp];
			}
			return rootCopy;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted: destroy the GameObject instead.");
				return;
			}
			SceneState.ScheduleDestroy(obj, Time.time + Math.Max(0f, t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted: destroy the GameObject instead.");
				return;
			}
			SceneState.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = SceneState.FindActive(typeof(T));
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		static Object FindObjectOfType(Type type)
		{
			List<Object> found = SceneState.FindActive(type);
			return found.Count > 0 ? found[0] : null;
		}
	}

	// Copies a GameObject hierarchy the way the engine's serializer does (see Object.Instantiate).
	internal static class ObjectCloner
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> s_fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_engineAssembly = typeof(Object).Assembly;

		// Returns the map original -> copy of every GameObject and Component of the hierarchy.
		internal static Dictionary<object, object> CloneHierarchy(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> originals = new List<GameObject>();
			CreateShells(original, null, map, originals);
			foreach (GameObject src in originals)
			{
				foreach (Component c in src.m_components)
				{
					CopyFields(c, (Component)map[c], map);
				}
			}
			return map;
		}

		static void CreateShells(GameObject src, Transform parentCopy, Dictionary<object, object> map, List<GameObject> originals)
		{
			GameObject copy = new GameObject(src.name, false);
			copy.m_activeSelf = src.m_activeSelf;
			copy.tag = src.tag;
			copy.layer = src.layer;
			copy.hideFlags = src.hideFlags;
			map[src] = copy;
			originals.Add(src);
			foreach (Component c in src.m_components)
			{
				Component cc;
				if (c is Transform)
				{
					cc = copy.transform;
				}
				else
				{
					cc = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.AttachComponent(cc);
				}
				map[c] = cc;
			}
			Transform t = src.transform;
			Transform ct = copy.transform;
			ct.m_localPosition = t.m_localPosition;
			ct.m_localRotation = t.m_localRotation;
			ct.m_localScale = t.m_localScale;
			if (parentCopy != null)
			{
				ct.m_parent = parentCopy;
				parentCopy.m_children.Add(ct);
			}
			foreach (Transform child in t.m_children)
			{
				CreateShells(child.gameObject, ct, map, originals);
			}
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null)
			{
				((Behaviour)dst).m_enabled = sb.m_enabled;
			}
			if (src is Transform)
			{
				return;
			}
			bool engineType = src.GetType().Assembly == s_engineAssembly;
			foreach (FieldInfo f in GetFields(src.GetType(), engineType))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			}
		}

		// The instance fields below the engine's own base classes (Component, Behaviour, MonoBehaviour).
		static FieldInfo[] GetFields(Type type, bool all)
		{
			FieldInfo[] result;
			if (s_fieldCache.TryGetValue(type, out result))
			{
				return result;
			}
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (all && t.Assembly == s_engineAssembly)
					{
						if (!f.IsLiteral)
						{
							fields.Add(f);
						}
					}
					else if (IsSerializedField(f))
					{
						fields.Add(f);
					}
				}
			}
			result = fields.ToArray();
			s_fieldCache[type] = result;
			return result;
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
			{
				return false;
			}
			return IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.Assembly == s_engineAssembly)
			{
				return true;
			}
			if (t.IsArray)
			{
				return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			}
			if (t.IsGenericType)
			{
				return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0], false);
			}
			if (t.IsInterface || t.IsAbstract)
			{
				return false;
			}
			return IsGameSerializable(t);
		}

		// A [Serializable] class of the game's own (not the framework's collections, not a delegate).
		static bool IsGameSerializable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
			{
				return false;
			}
			if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal)))
			{
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
			{
				return value;
			}
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			// Past this depth, a value comes back as the very same reference, shared by the
			// original and the copy; the engine's serializer instead stops at its depth limit and
			// leaves the deeper levels out of the copy.
			if (depth > MaxDepth)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					return array.Clone();
				}
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			if (t.IsValueType)
			{
				return value;
			}
			bool engineType = t.Assembly == s_engineAssembly;
			if (engineType || IsGameSerializable(t))
			{
				object copy;
				try
				{
					copy = Activator.CreateInstance(t, true);
				}
				catch (MissingMethodException)
				{
					return value;
				}
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (engineType ? !f.IsLiteral : IsSerializedField(f))
						{
							f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
						}
					}
				}
				return copy;
			}
			return value;
		}
	}
}
