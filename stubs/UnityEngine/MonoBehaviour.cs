// Stands in for the Unity engine: MonoBehaviour, its coroutines and invokes, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;

		public bool isDone
		{
			get { return m_isDone; }
		}
	}

	// A running coroutine: the routine, what it waits for, and who waits for it.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			Coroutine,
			Until
		}

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_methodName;
		internal bool m_done;
		internal Wait m_wait;
		internal int m_yieldFrame;
		internal float m_resumeTime;
		internal Func<bool> m_until;
		internal List<Coroutine> m_waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		// Runs the routine to its next yield and records what it waits for.
		internal void Step()
		{
			if (m_done)
			{
				return;
			}
			if (m_owner == null)
			{
				m_done = true;
				return;
			}
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Finish();
				return;
			}
			m_yieldFrame = Time.frameCount;
			object current = m_routine.Current;
			if (current is WaitForSeconds)
			{
				m_wait = Wait.Seconds;
				m_resumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				m_wait = Wait.EndOfFrame;
			}
			else if (current is Coroutine)
			{
				WaitFor((Coroutine)current);
			}
			else if (current is IEnumerator)
			{
				Coroutine child = new Coroutine(m_owner, (IEnumerator)current, null);
				SceneState.s_coroutines.Add(child);
				WaitFor(child);
				child.Step();
			}
			else if (current is AsyncOperation)
			{
				AsyncOperation op = (AsyncOperation)current;
				m_wait = Wait.Until;
				m_until = () => op.isDone;
			}
			else if (current is WWW)
			{
				WWW www = (WWW)current;
				m_wait = Wait.Until;
				m_until = () => www.isDone;
			}
			else
			{
				m_wait = Wait.NextFrame;
			}
		}

		void WaitFor(Coroutine other)
		{
			if (other.m_done)
			{
				m_wait = Wait.NextFrame;
				return;
			}
			m_wait = Wait.Coroutine;
			if (other.m_waiters == null)
			{
				other.m_waiters = new List<Coroutine>();
			}
			other.m_waiters.Add(this);
		}

		void Finish()
		{
			m_done = true;
			if (m_waiters != null)
			{
				List<Coroutine> waiters = m_waiters;
				m_waiters = null;
				foreach (Coroutine w in waiters)
				{
					if (!w.m_done && w.m_wait == Wait.Coroutine)
					{
						w.Step();
					}
				}
			}
		}

		// True when the wait recorded by Step is over (the end-of-frame wait is resumed elsewhere).
		internal bool IsReady()
		{
			switch (m_wait)
			{
				case Wait.NextFrame:
					return Time.frameCount > m_yieldFrame;
				case Wait.Seconds:
					return Time.frameCount > m_yieldFrame && Time.time >= m_resumeTime;
				case Wait.Until:
					return m_until();
				default:
					return false;
			}
		}

		internal void Stop()
		{
			m_done = true;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public MonoBehaviour()
		{
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Launch(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			object result;
			if (!Messages.TryInvoke(this, methodName, null, false, out result))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine == null)
			{
				return null;
			}
			return Launch(routine, methodName);
		}

		Coroutine Launch(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			SceneState.s_coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in SceneState.s_coroutines)
			{
				if (ReferenceEquals(c.m_owner, this) && c.m_methodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in SceneState.s_coroutines)
			{
				if (ReferenceEquals(c.m_owner, this) && ReferenceEquals(c.m_routine, routine))
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			SceneState.StopCoroutines(this);
		}

		// ---- invokes ----

		public void Invoke(string methodName, float time)
		{
			SceneState.s_invokes.Add(new SceneState.PendingInvoke(this, methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			SceneState.s_invokes.Add(new SceneState.PendingInvoke(this, methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke()
		{
			foreach (SceneState.PendingInvoke i in SceneState.s_invokes)
			{
				if (ReferenceEquals(i.m_owner, this))
				{
					i.m_cancelled = true;
				}
			}
		}

		public void CancelInvoke(string methodName)
		{
			foreach (SceneState.PendingInvoke i in SceneState.s_invokes)
			{
				if (ReferenceEquals(i.m_owner, this) && i.m_methodName == methodName)
				{
					i.m_cancelled = true;
				}
			}
		}
	}
}
