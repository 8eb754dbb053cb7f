/*
 * Show/hide animation for a dialog, driven by a four-state machine. Setting Visible starts MOVE_IN
 * or MOVE_OUT, and Update moves m_fTimer in unscaled time between 0 and _MoveTime. SetPos maps the
 * fraction through _Anim for position between _PositionFrom and _PositionTo, and through
 * _ScaleAnim for scale. Reaching either end sets ACTIVE or HIDE and fires _EvEndShowing or
 * _EvEndHiding. SetVisible jumps straight to an end without firing either event.
 */
using UnityEngine;

public class DialogMoveScaleFromTo : DialogInOut
{
	public float _MoveTime = 0.5f;

	public Vector3 _PositionFrom;

	public Vector3 _PositionTo;

	public AnimationCurve _Anim;

	public Vector3 _ScaleFrom;

	public Vector3 _ScaleTo;

	public AnimationCurve _ScaleAnim;

	public bool _DeactivateObjectOnHide;

	protected DialogMoveScaleFromTo.EState m_eState;

	protected float m_fTimer;

	protected Transform m_COTransform;

	/// <summary>
	/// Holds _PositionTo - _PositionFrom; SetFromTo recomputes it, so changing the endpoints
	/// through SetFromTo keeps it in step.
	/// </summary>
	protected Vector3 m_vDir;

	public DialogMoveScaleFromTo()
	{
	}

	public override bool Visible
	{
		get
		{
			return m_eState != DialogMoveScaleFromTo.EState.HIDE;
		}
		set
		{
			if (value)
			{
				base.gameObject.SetActive(true);
				// Reversing mid-animation keeps m_fTimer, so a half-hidden dialog moves back in
				// from where it is instead of restarting.
				if (m_eState == DialogMoveScaleFromTo.EState.HIDE || m_eState == DialogMoveScaleFromTo.EState.MOVE_OUT)
				{
					m_eState = DialogMoveScaleFromTo.EState.MOVE_IN;
				}
			}
			else if (m_eState == DialogMoveScaleFromTo.EState.ACTIVE || m_eState == DialogMoveScaleFromTo.EState.MOVE_IN)
			{
				m_eState = DialogMoveScaleFromTo.EState.MOVE_OUT;
			}
		}
	}

	public override bool IsActive
	{
		get
		{
			return m_eState == DialogMoveScaleFromTo.EState.ACTIVE;
		}
	}

	protected override void Awake()
	{
		m_COTransform = base.transform;
		m_vDir = _PositionTo - _PositionFrom;
		base.Awake();
	}

	private void Update()
	{
		switch (m_eState)
		{
			case DialogMoveScaleFromTo.EState.MOVE_IN:
			{
				UpdateMoveIn();
				break;
			}
			case DialogMoveScaleFromTo.EState.MOVE_OUT:
			{
				UpdateMoveOut();
				break;
			}
		}
	}

	private void UpdateMoveOut()
	{
		// Unscaled time keeps the animation running while Time.timeScale is 0. Example: with
		// _MoveTime 0.5 and m_fTimer 0.2, this calls SetPos(0.4).
		this.m_fTimer -= Time.unscaledDeltaTime;
		if (this.m_fTimer <= 0f)
		{
			this.m_fTimer = 0f;
			SetPos(0f);
			this.m_eState = DialogMoveScaleFromTo.EState.HIDE;
			// When _DeactivateObjectOnHide is false, the object stays active, resting at the From
			// pose.
			base.gameObject.SetActive(!this._DeactivateObjectOnHide);
			if (this._EvEndHiding != null)
			{
				this._EvEndHiding();
			}
		}
		else
		{
			SetPos(this.m_fTimer / this._MoveTime);
		}
	}

	private void UpdateMoveIn()
	{
		this.m_fTimer += Time.unscaledDeltaTime;
		if (this.m_fTimer >= this._MoveTime)
		{
			this.m_fTimer = this._MoveTime;
			SetPos(1f);
			this.m_eState = DialogMoveScaleFromTo.EState.ACTIVE;
			if (this._EvEndShowing != null)
			{
				this._EvEndShowing();
			}
		}
		else
		{
			SetPos(this.m_fTimer / this._MoveTime);
		}
	}

	protected virtual void SetPos(float fPos)
	{
		// Position adds an unclamped offset, so curve values outside 0..1 overshoot the endpoints.
		// Scale uses Vector3.Lerp, which clamps its t to 0..1.
		m_COTransform.localPosition = _PositionFrom + m_vDir * _Anim.Evaluate(fPos);
		m_COTransform.localScale = Vector3.Lerp(_ScaleFrom, _ScaleTo, _ScaleAnim.Evaluate(fPos));
	}

	public override void SetVisible(bool bVisible)
	{
		if (bVisible)
		{
			SetPos(1f);
			this.m_eState = DialogMoveScaleFromTo.EState.ACTIVE;
			base.gameObject.SetActive(true);
			this.m_fTimer = this._MoveTime;
		}
		else
		{
			SetPos(0f);
			this.m_eState = DialogMoveScaleFromTo.EState.HIDE;
			base.gameObject.SetActive(!this._DeactivateObjectOnHide);
			this.m_fTimer = 0f;
		}
	}

	public override void ResetComponent()
	{
		SetVisible(false);
	}

	public void SetFromTo(Vector3 vFrom, Vector3 vTo)
	{
		this._PositionFrom = vFrom;
		this._PositionTo = vTo;
		this.m_vDir = this._PositionTo - this._PositionFrom;
	}

	protected enum EState
	{
		HIDE = 0,
		MOVE_IN = 1,
		ACTIVE = 2,
		MOVE_OUT = 3
	}
}
