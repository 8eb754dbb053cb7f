// Stands in for Steamworks.NET: CallResult and Callback, whose handlers get their results on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	/// <summary>The result of one asynchronous call goes to the CallResult that is Set with the call.</summary>
	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private APIDispatchDelegate m_Func;
		private SteamAPICall_t m_hAPICall;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T> { m_Func = func };
		}

		/// <summary>Waits for the call; a later Set forgets the earlier call.</summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
			{
				m_Func = func;
			}
			m_hAPICall = hAPICall;
			SteamDispatch.Await(hAPICall, Deliver);
		}

		private void Deliver(SteamAPICall_t hAPICall, object result)
		{
			if (hAPICall.Equals(m_hAPICall) && m_Func != null)
			{
				m_hAPICall = new SteamAPICall_t();
				m_Func((T)result, false);
			}
		}
	}

	/// <summary>Every Callback of a kind gets each result of that kind that Steam posts, while it lives.</summary>
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private static readonly List<WeakReference<Callback<T>>> m_vRegistered = new List<WeakReference<Callback<T>>>();
		private DispatchDelegate m_Func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T> { m_Func = func };
			m_vRegistered.Add(new WeakReference<Callback<T>>(callback));
			SteamDispatch.OnReset(() => m_vRegistered.Clear());
			return callback;
		}

		internal static void Post(T param)
		{
			SteamDispatch.Queue(() =>
			{
				foreach (WeakReference<Callback<T>> reference in m_vRegistered.ToArray())
				{
					Callback<T> callback;
					if (reference.TryGetTarget(out callback))
					{
						callback.m_Func(param);
					}
					else
					{
						m_vRegistered.Remove(reference);
					}
				}
			});
		}
	}

	/// <summary>
	/// The queue of results. What is queued during a frame becomes due at that frame's LateUpdate and is handed
	/// over at the next frame's Update, by a hidden object made on first use.
	/// </summary>
	internal static class SteamDispatch
	{
		private static ulong m_ulNextCall = 1;
		private static List<Action> m_vFresh = new List<Action>();
		private static List<Action> m_vDue = new List<Action>();
		private static readonly Dictionary<SteamAPICall_t, object> m_vResults = new Dictionary<SteamAPICall_t, object>();
		private static readonly List<Action> m_vOnReset = new List<Action>();
		private static SteamDispatchRunner m_Runner;

		/// <summary>Starts a call whose result is made now and handed over on a later frame; none (0) when Steam does not run.</summary>
		public static SteamAPICall_t Call(object result)
		{
			if (!SteamStandIn.Running)
			{
				return new SteamAPICall_t();
			}
			SteamAPICall_t hCall = new SteamAPICall_t(m_ulNextCall++);
			m_vResults[hCall] = result;
			return hCall;
		}

		public static void Await(SteamAPICall_t hCall, Action<SteamAPICall_t, object> deliver)
		{
			Queue(() =>
			{
				object result;
				if (m_vResults.TryGetValue(hCall, out result))
				{
					deliver(hCall, result);
				}
			});
		}

		public static void Queue(Action action)
		{
			m_vFresh.Add(action);
			if (m_Runner == null)
			{
				GameObject go = new GameObject("Steamworks");
				go.hideFlags = HideFlags.HideInHierarchy;
				UnityEngine.Object.DontDestroyOnLoad(go);
				m_Runner = go.AddComponent<SteamDispatchRunner>();
			}
		}

		public static void OnReset(Action action)
		{
			if (!m_vOnReset.Contains(action))
			{
				m_vOnReset.Add(action);
			}
		}

		public static void Reset()
		{
			m_vFresh.Clear();
			m_vDue.Clear();
			m_vResults.Clear();
			foreach (Action action in m_vOnReset.ToArray())
			{
				action();
			}
		}

		public static void RunDue()
		{
			List<Action> vDue = m_vDue;
			m_vDue = new List<Action>();
			foreach (Action action in vDue)
			{
				action();
			}
		}

		public static void EndFrame()
		{
			m_vDue.AddRange(m_vFresh);
			m_vFresh.Clear();
		}
	}

	internal sealed class SteamDispatchRunner : MonoBehaviour
	{
		private void Update()
		{
			SteamDispatch.RunDue();
		}

		private void LateUpdate()
		{
			SteamDispatch.EndFrame();
		}
	}
}
