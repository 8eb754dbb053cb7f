/*
 * A base mover with empty focus and move hooks plus helpers that choose the animated axis: by
 * default X changes and Y and Z are zeroed, and subclasses may override each.
 */
using UnityEngine;

public class TStagesMover : TDialogComponent
{
	public virtual void SetFocus(Vector3 vLocalPos)
	{
	}
	
	public virtual void MoveTo(Vector3 vLocalPos)
	{
	}
	
	protected virtual float GetChangingValue(ref Vector3 vValue)
	{
		return vValue.x;
	}
	
	protected virtual void SetChangingValue(ref Vector3 vValue, float fValue)
	{
		vValue.x = fValue;
	}
	
	protected virtual void ClearNotChangingValue(ref Vector3 vValue)
	{
		vValue.y = 0.0f;
		vValue.z = 0.0f;
	}
}
