// Stands in for GoKit's GoTweenConfig and its tween properties: what a tween changes, its ease, delay and completion handler.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Collects, through chained calls that each return the same config, the property objects a GoTween
/// will drive, plus its ease, a delay clamped at zero and a completion handler. GoTween calls
/// Validate on each property when it is constructed. It calls Start once, on the first update after
/// the delay has passed, to read the starting value; for a relative property, Start adds the end
/// value to that starting value. It then calls Apply on every update with the eased time. Values
/// are interpolated linearly, so eases that pass 1 carry them past the end value; rotations use
/// Slerp and are set to the end rotation at 1 or beyond. Named float and Color members are looked
/// up by reflection on every call. A readable and writable property of exactly that type is taken
/// before a field, and an ArgumentException is thrown when neither exists.
/// </summary>
public class GoTweenConfig
{
	internal readonly List<GoTweenProperty> m_vProperties = new List<GoTweenProperty>();
	internal float m_fDelay;
	internal GoEaseType m_eEaseType = GoEaseType.Linear;
	internal Action<AbstractGoTween> m_OnComplete;

	/// <summary>The Transform's world position.</summary>
	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		m_vProperties.Add(new GoPositionProperty(endValue, isRelative));
		return this;
	}

	/// <summary>The Transform's local rotation; relative turns it by endValue from where it stands.</summary>
	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false)
	{
		m_vProperties.Add(new GoLocalRotationProperty(endValue, isRelative));
		return this;
	}

	/// <summary>A float property (or field) of the target, by name.</summary>
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		m_vProperties.Add(new GoFloatProperty(propertyName, endValue, isRelative));
		return this;
	}

	/// <summary>A Color property (or field) of the target, by name.</summary>
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		m_vProperties.Add(new GoColorProperty(propertyName, endValue, isRelative));
		return this;
	}

	/// <summary>A colour of the Material target, by its shader name.</summary>
	public GoTweenConfig materialColor(Color endValue, string colorName = "_Color", bool isRelative = false)
	{
		m_vProperties.Add(new GoMaterialColorProperty(colorName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		m_eEaseType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		m_fDelay = Math.Max(0f, seconds);
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		m_OnComplete = onComplete;
		return this;
	}
}

//-------------------------------------------------------------------------------------
/// <summary>One thing a tween changes: read at the tween's start, then set for each eased time (0 to 1, beyond for elastic eases).</summary>
internal abstract class GoTweenProperty
{
	internal abstract void Validate(object target);
	internal abstract void Start(object target);
	internal abstract void Apply(object target, float t);

	protected static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	protected static Vector3 Lerp(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	protected static Color Lerp(Color from, Color to, float t)
	{
		return from + (to - from) * t;
	}

	protected static void Require<T>(object target, string strWhat)
	{
		if (!(target is T))
		{
			throw new ArgumentException("GoKit: " + strWhat + " needs a " + typeof(T).Name + " target, not " + target.GetType().Name);
		}
	}
}

internal class GoPositionProperty : GoTweenProperty
{
	private readonly Vector3 m_vEnd;
	private readonly bool m_bRelative;
	private Vector3 m_vFrom;
	private Vector3 m_vTo;

	public GoPositionProperty(Vector3 endValue, bool isRelative)
	{
		m_vEnd = endValue;
		m_bRelative = isRelative;
	}

	internal override void Validate(object target) { Require<Transform>(target, "position"); }

	internal override void Start(object target)
	{
		m_vFrom = ((Transform)target).position;
		m_vTo = m_bRelative ? m_vFrom + m_vEnd : m_vEnd;
	}

	internal override void Apply(object target, float t)
	{
		((Transform)target).position = Lerp(m_vFrom, m_vTo, t);
	}
}

internal class GoLocalRotationProperty : GoTweenProperty
{
	private readonly Quaternion m_qEnd;
	private readonly bool m_bRelative;
	private Quaternion m_qFrom;
	private Quaternion m_qTo;

	public GoLocalRotationProperty(Quaternion endValue, bool isRelative)
	{
		m_qEnd = endValue;
		m_bRelative = isRelative;
	}

	internal override void Validate(object target) { Require<Transform>(target, "localRotation"); }

	internal override void Start(object target)
	{
		m_qFrom = ((Transform)target).localRotation;
		m_qTo = m_bRelative ? m_qFrom * m_qEnd : m_qEnd;
	}

	internal override void Apply(object target, float t)
	{
		((Transform)target).localRotation = t >= 1f ? m_qTo : Quaternion.Slerp(m_qFrom, m_qTo, t);
	}
}

/// <summary>A named member of the target: a property with getter and setter, or a field.</summary>
internal abstract class GoMemberProperty<T> : GoTweenProperty
{
	private readonly string m_strName;
	private readonly T m_End;
	private readonly bool m_bRelative;
	private T m_From;
	private T m_To;

	protected GoMemberProperty(string strName, T endValue, bool isRelative)
	{
		m_strName = strName;
		m_End = endValue;
		m_bRelative = isRelative;
	}

	protected abstract T Add(T a, T b);
	protected abstract T Between(T from, T to, float t);

	internal override void Validate(object target)
	{
		Member(target);
	}

	internal override void Start(object target)
	{
		MemberInfo member = Member(target);
		PropertyInfo property = member as PropertyInfo;
		m_From = (T)(property != null ? property.GetValue(target) : ((FieldInfo)member).GetValue(target));
		m_To = m_bRelative ? Add(m_From, m_End) : m_End;
	}

	internal override void Apply(object target, float t)
	{
		MemberInfo member = Member(target);
		PropertyInfo property = member as PropertyInfo;
		T value = Between(m_From, m_To, t);
		if (property != null)
		{
			property.SetValue(target, value);
		}
		else
		{
			((FieldInfo)member).SetValue(target, value);
		}
	}

	private MemberInfo Member(object target)
	{
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		PropertyInfo property = target.GetType().GetProperty(m_strName, FLAGS);
		if (property != null && property.PropertyType == typeof(T) && property.CanRead && property.CanWrite)
		{
			return property;
		}
		FieldInfo field = target.GetType().GetField(m_strName, FLAGS);
		if (field != null && field.FieldType == typeof(T))
		{
			return field;
		}
		throw new ArgumentException("GoKit: " + target.GetType().Name + " has no " + typeof(T).Name + " property " + m_strName);
	}
}

internal class GoFloatProperty : GoMemberProperty<float>
{
	public GoFloatProperty(string strName, float endValue, bool isRelative) : base(strName, endValue, isRelative) { }
	protected override float Add(float a, float b) { return a + b; }
	protected override float Between(float from, float to, float t) { return Lerp(from, to, t); }
}

internal class GoColorProperty : GoMemberProperty<Color>
{
	public GoColorProperty(string strName, Color endValue, bool isRelative) : base(strName, endValue, isRelative) { }
	protected override Color Add(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
	protected override Color Between(Color from, Color to, float t) { return Lerp(from, to, t); }
}

internal class GoMaterialColorProperty : GoTweenProperty
{
	private readonly string m_strColorName;
	private readonly Color m_End;
	private readonly bool m_bRelative;
	private Color m_From;
	private Color m_To;

	public GoMaterialColorProperty(string strColorName, Color endValue, bool isRelative)
	{
		m_strColorName = strColorName;
		m_End = endValue;
		m_bRelative = isRelative;
	}

	internal override void Validate(object target) { Require<Material>(target, "materialColor"); }

	internal override void Start(object target)
	{
		m_From = ((Material)target).GetColor(m_strColorName);
		m_To = m_bRelative ? new Color(m_From.r + m_End.r, m_From.g + m_End.g, m_From.b + m_End.b, m_From.a + m_End.a) : m_End;
	}

	internal override void Apply(object target, float t)
	{
		((Material)target).SetColor(m_strColorName, Lerp(m_From, m_To, t));
	}
}
