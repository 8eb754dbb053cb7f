/*
 * Base show/hide dialog behaviour: its defaults report visible, active and zero fade time, and
 * _HideOnAction picks whether Awake or Start hides it through SetVisible.
 */
using System;
using UnityEngine;

public class DialogInOut : MonoBehaviour
{
	public enum EHideType
	{
		DONT_HIDE,
		ON_AWAKE,
		ON_START
	}

	/// <summary>
	/// DONT_HIDE leaves visibility untouched; the other values pick the Unity callback that calls
	/// SetVisible(false).
	/// </summary>
	public DialogInOut.EHideType _HideOnAction;

	public Action _EvEndShowing;

	public Action _EvEndHiding;

	public Action _EvPreEndHiding;

	public virtual float FadeTime
	{
		get
		{
			return 0f;
		}
		set
		{
		}
	}

	public virtual bool Visible
	{
		get
		{
			return true;
		}
		set
		{
		}
	}

	public virtual bool IsActive
	{
		get
		{
			return true;
		}
	}

	public bool HideOnAwakeOrStart
	{
		get
		{
			return this._HideOnAction != DialogInOut.EHideType.DONT_HIDE;
		}
	}

	protected virtual void Awake()
	{
		if (this._HideOnAction == DialogInOut.EHideType.ON_AWAKE)
		{
			this.SetVisible(false);
		}
	}

	protected virtual void Start()
	{
		if (this._HideOnAction == DialogInOut.EHideType.ON_START)
		{
			this.SetVisible(false);
		}
	}

	/// <summary>
	/// Does nothing here, so hiding in Awake or Start only takes effect in subclasses that override
	/// it.
	/// </summary>
	public virtual void SetVisible(bool bVisible)
	{
	}

	public virtual void GoToEndAnimation()
	{
	}

	public virtual void FastForward()
	{
	}

	public virtual void ResetComponent()
	{
	}
}
