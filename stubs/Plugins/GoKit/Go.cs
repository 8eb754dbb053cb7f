// Stands in for GoKit's Go: the tween runner, a MonoBehaviour on a hidden GameObject made on first use.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs the tweens that are added (Go.to, or a flow's play) frame by frame with Time.deltaTime.</summary>
public class Go : MonoBehaviour
{
	private static Go m_Instance;
	private static readonly List<AbstractGoTween> m_vTweens = new List<AbstractGoTween>();

	//-------------------------------------------------------------------------------------
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		return m_vTweens.Remove(tween);
	}

	/// <summary>Destroys every tween of the target, also those inside flows.</summary>
	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in m_vTweens.ToArray())
		{
			if (tween.HasTarget(target))
			{
				GoTween single = tween as GoTween;
				if (single != null)
				{
					single.destroy();
				}
				else
				{
					((GoTweenFlow)tween).DestroyTweensOf(target);
				}
			}
		}
	}

	//-------------------------------------------------------------------------------------
	internal static void addTween(AbstractGoTween tween)
	{
		if (m_Instance == null)
		{
			// made anew after the engine has destroyed the last one: the tweens of that world are gone too
			m_vTweens.Clear();
			GameObject go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideInHierarchy;
			DontDestroyOnLoad(go);
			m_Instance = go.AddComponent<Go>();
		}
		if (!m_vTweens.Contains(tween))
		{
			m_vTweens.Add(tween);
		}
	}

	/// <summary>
	/// Ticks only in Update; GoKit can also tick in LateUpdate or FixedUpdate.
	/// </summary>
	private void Update()
	{
		float dt = Time.deltaTime;
		foreach (AbstractGoTween tween in m_vTweens.ToArray())
		{
			// a handler may have removed it meanwhile
			if (!m_vTweens.Contains(tween))
			{
				continue;
			}
			tween.Update(dt);
			if (tween.IsDestroyed || (tween.IsComplete && tween.autoRemoveOnComplete))
			{
				m_vTweens.Remove(tween);
			}
		}
	}
}
