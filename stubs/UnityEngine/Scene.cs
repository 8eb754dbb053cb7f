// Stands in for the Unity engine: the scene's bookkeeping (live objects, messages, coroutines, invokes, destroys, level loads).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Finds the engine messages (Awake, Update, ...) and SendMessage targets by name: any access level, through base classes.
	internal static class Messages
	{
		sealed class Target
		{
			internal MethodInfo m_method;
			internal Type m_parameterType;
		}

		static readonly Dictionary<Type, Dictionary<string, Target[]>> s_cache = new Dictionary<Type, Dictionary<string, Target[]>>();
		static readonly object[] s_noArgs = new object[0];

		// The methods of that name taking no or one parameter, the most derived class first; cached per type.
		static Target[] Find(Type type, string name)
		{
			Dictionary<string, Target[]> byName;
			if (!s_cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, Target[]>();
				s_cache[type] = byName;
			}
			Target[] targets;
			if (!byName.TryGetValue(name, out targets))
			{
				List<Target> list = new List<Target>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] ps = m.GetParameters();
						if (m.Name == name && !m.IsGenericMethodDefinition && ps.Length <= 1)
						{
							Target target = new Target();
							target.m_method = m;
							target.m_parameterType = ps.Length == 1 ? ps[0].ParameterType : null;
							list.Add(target);
						}
					}
				}
				targets = list.ToArray();
				byName[name] = targets;
			}
			return targets;
		}

		static bool Accepts(Type parameterType, object value)
		{
			if (value == null)
			{
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			}
			return parameterType.IsInstanceOfType(value);
		}

		// Calls the method named methodName on target; with hasArg, a one-parameter method that takes value is preferred.
		internal static bool TryInvoke(Component target, string methodName, object value, bool hasArg, out object result)
		{
			result = null;
			Target[] targets = Find(target.GetType(), methodName);
			if (targets.Length == 0)
			{
				return false;
			}
			Target chosen = null;
			if (hasArg)
			{
				foreach (Target t in targets)
				{
					if (t.m_parameterType != null && Accepts(t.m_parameterType, value))
					{
						chosen = t;
						break;
					}
				}
			}
			if (chosen == null)
			{
				foreach (Target t in targets)
				{
					if (t.m_parameterType == null)
					{
						chosen = t;
						break;
					}
				}
			}
			if (chosen == null)
			{
				return false;
			}
			try
			{
				result = chosen.m_method.Invoke(target, chosen.m_parameterType != null ? new object[] { value } : s_noArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static bool Call(Component target, string methodName)
		{
			object result;
			return TryInvoke(target, methodName, null, false, out result);
		}

		// SendMessage: every MonoBehaviour of an active GameObject, enabled or not.
		internal static bool SendToObject(GameObject go, string methodName, object value)
		{
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed)
				{
					object result;
					received |= TryInvoke(mb, methodName, value, value != null, out result);
				}
			}
			return received;
		}
	}

	internal static class SceneState
	{
		internal sealed class PendingInvoke
		{
			internal readonly MonoBehaviour m_owner;
			internal readonly string m_methodName;
			internal float m_time;
			internal readonly float m_repeatRate;
			internal bool m_cancelled;

			internal PendingInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
			{
				m_owner = owner;
				m_methodName = methodName;
				m_time = time;
				m_repeatRate = repeatRate;
			}
		}

		sealed class PendingDestroy
		{
			internal Object m_target;
			internal float m_time;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();

		internal static GameObject[] ObjectsSnapshot()
		{
			return s_objects.ToArray();
		}

		internal static List<Component> ComponentsSnapshot()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in s_objects)
			{
				list.AddRange(go.m_components);
			}
			return list;
		}

		// Behaviours can be switched off; other components are always on.
		static bool IsEnabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null || b.m_enabled;
		}

		internal static void CollectHierarchy(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_children)
			{
				CollectHierarchy(child.m_gameObject, list);
			}
		}

		// The objects of the subtree that are active when go is: go and, recursively, the children whose activeSelf is set.
		static void CollectActiveSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_children)
			{
				if (child.m_gameObject.m_activeSelf)
				{
					CollectActiveSubtree(child.m_gameObject, list);
				}
			}
		}

		// Puts a hierarchy built outside the scene into it, then wakes what is active.
		internal static void AddHierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				if (!go.m_inScene)
				{
					go.m_inScene = true;
					s_objects.Add(go);
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					if (go.activeInHierarchy)
					{
						AwakeAndEnable(c);
					}
				}
			}
		}

		// Awake once, then OnEnable when enabled: for scripts and for the engine's own components alike.
		internal static void AwakeAndEnable(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Messages.Call(c, "Awake");
			}
			if (!c.m_destroyed && IsEnabled(c) && c.m_gameObject.activeInHierarchy)
			{
				Messages.Call(c, "OnEnable");
			}
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectActiveSubtree(go, subtree);
			foreach (GameObject o in subtree)
			{
				foreach (Component c in o.m_components.ToArray())
				{
					if (c.m_destroyed)
					{
						continue;
					}
					if (active)
					{
						if (o.activeInHierarchy)
						{
							AwakeAndEnable(c);
						}
					}
					else
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null)
						{
							StopCoroutines(mb);
						}
						if (c.m_awoken && IsEnabled(c))
						{
							Messages.Call(c, "OnDisable");
						}
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (enabled)
			{
				AwakeAndEnable(b);
			}
			else if (b.m_awoken)
			{
				Messages.Call(b, "OnDisable");
			}
		}

		internal static void ParentChanged(Transform t, bool wasActive)
		{
			GameObject go = t.m_gameObject;
			if (!go.m_inScene && t.m_parent != null && t.m_parent.m_gameObject.m_inScene)
			{
				AddHierarchy(go);
				return;
			}
			bool isActive = go.activeInHierarchy;
			if (wasActive != isActive)
			{
				ActivationChanged(go, isActive);
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_coroutines)
			{
				if (ReferenceEquals(c.m_owner, mb))
				{
					c.Stop();
				}
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float time)
		{
			foreach (PendingDestroy p in s_destroys)
			{
				if (ReferenceEquals(p.m_target, obj))
				{
					p.m_time = Math.Min(p.m_time, time);
					return;
				}
			}
			PendingDestroy d = new PendingDestroy();
			d.m_target = obj;
			d.m_time = time;
			s_destroys.Add(d);
		}

		internal static void ProcessDestroys()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				List<PendingDestroy> due = new List<PendingDestroy>();
				foreach (PendingDestroy p in s_destroys)
				{
					if (p.m_time <= Time.time)
					{
						due.Add(p);
					}
				}
				if (due.Count == 0)
				{
					return;
				}
				foreach (PendingDestroy p in due)
				{
					s_destroys.Remove(p);
				}
				foreach (PendingDestroy p in due)
				{
					if (p.m_target)
					{
						DestroyNow(p.m_target);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			// Any other kind of object, such as a Material or a Texture, is only marked as
			// destroyed here and nothing is released; the engine frees the object itself.
			obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(go, all);
			if (go.activeInHierarchy)
			{
				List<GameObject> active = new List<GameObject>();
				CollectActiveSubtree(go, active);
				foreach (GameObject o in active)
				{
					foreach (Component c in o.m_components.ToArray())
					{
						if (!c.m_destroyed && c.m_awoken && IsEnabled(c))
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null)
							{
								StopCoroutines(mb);
							}
							Messages.Call(c, "OnDisable");
						}
					}
				}
			}
			foreach (GameObject o in all)
			{
				foreach (Component c in o.m_components.ToArray())
				{
					if (!c.m_destroyed && c.m_awoken)
					{
						Messages.Call(c, "OnDestroy");
					}
				}
			}
			foreach (GameObject o in all)
			{
				foreach (Component c in o.m_components)
				{
					Forget(c);
				}
				o.m_destroyed = true;
				if (o.m_inScene)
				{
					s_objects.Remove(o);
				}
			}
			Transform t = go.transform;
			if (t.m_parent != null)
			{
				t.m_parent.m_children.Remove(t);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_awoken)
			{
				if (IsEnabled(c) && c.m_gameObject.activeInHierarchy)
				{
					Messages.Call(c, "OnDisable");
				}
				if (!c.m_destroyed)
				{
					Messages.Call(c, "OnDestroy");
				}
			}
			Forget(c);
			c.m_gameObject.m_components.Remove(c);
		}

		static void Forget(Component c)
		{
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb);
				foreach (PendingInvoke i in s_invokes)
				{
					if (ReferenceEquals(i.m_owner, mb))
					{
						i.m_cancelled = true;
					}
				}
			}
		}

		// ---- find ----

		internal static List<Object> FindActive(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in s_objects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					list.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
					{
						list.Add(c);
					}
				}
			}
			return list;
		}

		internal static GameObject FindByPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			bool rootOnly = path.StartsWith("/");
			string trimmed = path.Trim('/');
			int slash = trimmed.IndexOf('/');
			string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
			string rest = slash < 0 ? null : trimmed.Substring(slash + 1);
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || go.name != first || !go.activeInHierarchy)
				{
					continue;
				}
				if (rootOnly && go.transform.m_parent != null)
				{
					continue;
				}
				if (rest == null)
				{
					return go;
				}
				Transform found = go.transform.Find(rest);
				if (found != null && found.m_gameObject.activeInHierarchy)
				{
					return found.m_gameObject;
				}
			}
			return null;
		}

		// ---- the frame ----

		internal static void RunStarts()
		{
			foreach (Component c in ComponentsSnapshot())
			{
				if (!c.m_started && Runs(c))
				{
					c.m_started = true;
					Messages.Call(c, "Start");
				}
			}
		}

		internal static void Broadcast(string message)
		{
			foreach (Component c in ComponentsSnapshot())
			{
				if (c.m_started && Runs(c))
				{
					Messages.Call(c, message);
				}
			}
		}

		static bool Runs(Component c)
		{
			return !c.m_destroyed && IsEnabled(c) && c.m_gameObject.activeInHierarchy;
		}

		// A message to every script of an active object (OnApplicationQuit, OnLevelWasLoaded, ...).
		internal static void SendToAll(string message, object value, bool hasArg)
		{
			foreach (Component c in ComponentsSnapshot())
			{
				if (c is MonoBehaviour && !c.m_destroyed && c.m_gameObject.activeInHierarchy)
				{
					object result;
					Messages.TryInvoke(c, message, value, hasArg, out result);
				}
			}
		}

		internal static void ProcessInvokes()
		{
			foreach (PendingInvoke i in s_invokes.ToArray())
			{
				if (i.m_cancelled || i.m_time > Time.time)
				{
					continue;
				}
				if (i.m_owner == null)
				{
					i.m_cancelled = true;
					continue;
				}
				if (i.m_repeatRate < 0f)
				{
					i.m_cancelled = true;
				}
				else
				{
					i.m_time += Math.Max(i.m_repeatRate, 0f);
					if (i.m_time < Time.time)
					{
						i.m_time = Time.time;
					}
				}
				if (!Messages.Call(i.m_owner, i.m_methodName))
				{
					Debug.LogError("Trying to Invoke method: " + i.m_owner.GetType().Name + "." + i.m_methodName + " couldn't be called.");
				}
			}
			s_invokes.RemoveAll(i => i.m_cancelled);
		}

		internal static void ProcessCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done)
				{
					continue;
				}
				if (c.m_owner == null)
				{
					c.Stop();
					continue;
				}
				if (endOfFrame ? c.m_wait == Coroutine.Wait.EndOfFrame : c.IsReady())
				{
					c.Step();
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// Destroys everything at once (Engine.Reset, and a level load for what is not kept).
		internal static void DestroyRoots(bool keepDontDestroy)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.transform.m_parent == null && !(keepDontDestroy && go.m_dontDestroyOnLoad))
				{
					DestroyNow(go);
				}
			}
		}

		internal static void Clear()
		{
			DestroyRoots(false);
			s_objects.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
		}
	}
}
