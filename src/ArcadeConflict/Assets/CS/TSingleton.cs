/*
 * Keeps the first instance of T to wake as the shared singleton; later instances stay
 * unregistered, and destroying the registered one empties the slot for the next Awake.
 */
using UnityEngine;

public class TSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_coSingleton = null;

	public static T singleton
	{
		get
		{
			return m_coSingleton;
		}
	}

	public static bool IsSingletonCreated
	{
		get
		{
			// Unity's null check: a destroyed instance counts as missing.
			return m_coSingleton != null;
		}
	}

	protected virtual void Awake()
	{
		if (m_coSingleton == null)
		{
			m_coSingleton = this as T;
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_coSingleton == this)
		{
			m_coSingleton = null;
		}
	}
}
