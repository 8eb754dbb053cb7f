// Stands in for GoKit's tweens: AbstractGoTween, GoTween (a target's properties over a duration) and GoTweenFlow (tweens on a timeline).
using System;
using System.Collections.Generic;

public abstract class AbstractGoTween
{
	public bool autoRemoveOnComplete = true;

	private Action<AbstractGoTween> m_OnComplete;
	private float m_fElapsed;

	internal bool IsComplete { get; private set; }
	internal bool IsDestroyed { get; private set; }

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		m_OnComplete = onComplete;
	}

	/// <summary>Runs from where it stands, under Go.</summary>
	public void play()
	{
		Go.addTween(this);
	}

	/// <summary>Stops for good, without completing.</summary>
	public void destroy()
	{
		IsDestroyed = true;
		Go.removeTween(this);
	}

	internal void Update(float dt)
	{
		m_fElapsed += dt;
		Seek(m_fElapsed);
	}

	/// <summary>Delay and duration together.</summary>
	internal abstract float TotalDuration { get; }

	/// <summary>Sets everything as it stands the given time after the start; completes once at the end.</summary>
	internal abstract void Seek(float time);

	internal abstract bool HasTarget(object target);

	protected void Complete()
	{
		if (IsComplete)
		{
			return;
		}
		IsComplete = true;
		OnCompleted();
		if (m_OnComplete != null)
		{
			m_OnComplete(this);
		}
	}

	protected virtual void OnCompleted()
	{
	}

	protected void Kill()
	{
		IsDestroyed = true;
	}
}

//-------------------------------------------------------------------------------------
/// <summary>Tweens what the config names on the target, eased, from the values at its start to the config's values.</summary>
public class GoTween : AbstractGoTween
{
	private readonly object m_Target;
	private readonly float m_fDuration;
	private readonly GoTweenConfig m_Config;
	private bool m_bStarted;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		if (target == null)
		{
			throw new ArgumentNullException("target");
		}
		m_Target = target;
		m_fDuration = Math.Max(0f, duration);
		m_Config = config ?? new GoTweenConfig();
		foreach (GoTweenProperty property in m_Config.m_vProperties)
		{
			property.Validate(target);
		}
	}

	internal override float TotalDuration
	{
		get { return m_Config.m_fDelay + m_fDuration; }
	}

	internal override bool HasTarget(object target)
	{
		return ReferenceEquals(m_Target, target);
	}

	internal override void Seek(float time)
	{
		if (IsDestroyed || IsComplete || time < m_Config.m_fDelay)
		{
			return;
		}
		UnityEngine.Object unityTarget = m_Target as UnityEngine.Object;
		if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
		{
			Kill(); // the target was destroyed
			return;
		}

		if (!m_bStarted)
		{
			m_bStarted = true;
			foreach (GoTweenProperty property in m_Config.m_vProperties)
			{
				property.Start(m_Target);
			}
		}

		float t = m_fDuration > 0f ? Math.Min(1f, (time - m_Config.m_fDelay) / m_fDuration) : 1f;
		float eased = GoEase.Evaluate(m_Config.m_eEaseType, t);
		foreach (GoTweenProperty property in m_Config.m_vProperties)
		{
			property.Apply(m_Target, eased);
		}

		if (t >= 1f)
		{
			Complete();
		}
	}

	protected override void OnCompleted()
	{
		if (m_Config.m_OnComplete != null)
		{
			m_Config.m_OnComplete(this);
		}
	}
}

//-------------------------------------------------------------------------------------
/// <summary>Runs each inserted tween from its start time; completes when the last has ended.</summary>
public class GoTweenFlow : AbstractGoTween
{
	private readonly List<KeyValuePair<float, AbstractGoTween>> m_vItems = new List<KeyValuePair<float, AbstractGoTween>>();

	public GoTweenFlow insert(float startTime, AbstractGoTween tween)
	{
		m_vItems.Add(new KeyValuePair<float, AbstractGoTween>(startTime, tween));
		return this;
	}

	internal override float TotalDuration
	{
		get
		{
			float total = 0f;
			foreach (KeyValuePair<float, AbstractGoTween> item in m_vItems)
			{
				total = Math.Max(total, item.Key + item.Value.TotalDuration);
			}
			return total;
		}
	}

	internal override bool HasTarget(object target)
	{
		return m_vItems.Exists(item => item.Value.HasTarget(target));
	}

	internal void DestroyTweensOf(object target)
	{
		foreach (KeyValuePair<float, AbstractGoTween> item in m_vItems)
		{
			if (item.Value.HasTarget(target))
			{
				item.Value.destroy();
			}
		}
	}

	internal override void Seek(float time)
	{
		if (IsDestroyed || IsComplete)
		{
			return;
		}
		foreach (KeyValuePair<float, AbstractGoTween> item in m_vItems.ToArray())
		{
			if (time >= item.Key)
			{
				item.Value.Seek(time - item.Key);
			}
		}
		if (time >= TotalDuration)
		{
			Complete();
		}
	}
}
