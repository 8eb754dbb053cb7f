/*
 * Shows and hides an upgrade's name, level-slot and tutorial panels in the shop, colouring the
 * slot renderers by upgrade level. A negative level means the upgrade has no level: the slot
 * colours and the slot panel are left alone, and Refresh shows the tutorial only in that case.
 */
using UnityEngine;

public class UpgradeShopDetails : MonoBehaviour
{
	public DialogInOut _InOutName;

	public DialogInOut _InOutSlots;

	public Renderer[] _Slots;

	public DialogInOut _Tutorial;

	public Color _ColorSlotActive = Color.white;

	public Color _ColorSlotNotActive = Color.white;

	public void Show(int nUpgradeLevel)
	{
		SetUpgradeLvl(nUpgradeLevel);
		if (_InOutName != null)
		{
			_InOutName.Visible = true;
		}
		if (_InOutSlots != null && nUpgradeLevel >= 0)
		{
			_InOutSlots.Visible = true;
		}
		if (_Tutorial != null)
		{
			_Tutorial.Visible = true;
		}
	}

	public void Hide()
	{
		if (_InOutName != null)
		{
			_InOutName.Visible = false;
		}
		if (_InOutSlots != null)
		{
			_InOutSlots.Visible = false;
		}
		if (_Tutorial != null)
		{
			_Tutorial.Visible = false;
		}
	}

	private void SetUpgradeLvl(int nUpgradeLevel)
	{
		if (nUpgradeLevel >= 0)
		{
			for (int i = 0; i < _Slots.Length; i++)
			{
				// The first nUpgradeLevel slots get the active colour. For example, level 2 with
				// four slots makes slots 0 and 1 active and slots 2 and 3 inactive.
				_Slots[i].material.SetColorKeepAlpha((i < nUpgradeLevel) ? _ColorSlotActive : _ColorSlotNotActive);
			}
		}
	}

	public void Refresh(int nUpgradeLevel)
	{
		SetUpgradeLvl(nUpgradeLevel);
		if (_InOutSlots != null && nUpgradeLevel >= 0)
		{
			_InOutSlots.Visible = true;
		}
		if (_Tutorial != null)
		{
			_Tutorial.Visible = nUpgradeLevel < 0;
		}
	}
}
