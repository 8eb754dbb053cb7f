using UnityEngine;
using System;

// The dialogs' push button: pressed and clicked through its collider, or through the gamepad
// while it has the focus. A disabled button shows _GameObjectDisabled and takes no input.
public class TButton : TDialogComponent
{
	public GameObject _GameObjectDisabled;

	private bool m_bEnabled = true;
	private bool m_bSelected = false;
	private bool m_bPressed = false;

	public override bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
		set
		{
			m_bEnabled = value;

			if (!m_bEnabled)
			{
				m_bPressed = false;
				m_nTouchID = -1;
			}

			if (_GameObjectDisabled != null)
			{
				_GameObjectDisabled.SetActive(!m_bEnabled);
			}
		}
	}

	// A button takes input only while it is shown and has something to hit.
	public override bool IsActive
	{
		get
		{
			return base.IsActive && _Collider != null;
		}
	}

	// Only a button that can be used counts as selected.
	public override bool IsSelected
	{
		get
		{
			return m_bSelected && m_bEnabled && IsActive;
		}
		set
		{
			m_bSelected = value;
			base.IsSelected = value;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		m_bPressed = false;
	}

	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bHit = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

		if (bHit)
		{
			m_bPressed = true;

			if (DialogManager.IsSingletonCreated)
			{
				DialogManager.singleton.PlayDefaultSfxBtnPressedDown();
			}
		}

		return bHit;
	}

	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bReleased = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);

		if (bReleased)
		{
			m_bPressed = false;
		}

		return bReleased;
	}

	public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bClicked = m_bPressed && base.EvBtnClick(nID, vPos, coCamera, performAction);

		if (bClicked)
		{
			PlaySfx(DialogManager.IsSingletonCreated ? DialogManager.singleton._DefaultSfxOnTouchClick : null);
		}

		return bClicked;
	}

	public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
	{
		if (IsActive && m_bEnabled)
		{
			PlaySfx(DialogManager.IsSingletonCreated ? DialogManager.singleton._DefaultSfxOnTouchClick : null);
		}

		base.EvGamePadBtnDown(performAction);
	}

	private void PlaySfx(AudioClip coClip)
	{
		if (coClip == null || !DialogManager.IsSingletonCreated)
		{
			return;
		}

		AudioSource coSource = DialogManager.singleton._DefaultAudioSource;

		if (coSource != null)
		{
			coSource.volume = GameSettings.SfxVolume;
			coSource.PlayOneShot(coClip);
		}
	}
}
