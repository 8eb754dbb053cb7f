/*
 * Ties a BlinkRenderer to this button's selection. Selecting restarts the blink from the active
 * phase, with ShopSlot colours chosen by shield upgrade state. Deselecting stops it on a
 * not-active colour.
 */
using UnityEngine;

public class BtnUpgradeShield : TButton 
{
	public BlinkRenderer	_BlinkRenderer;
	public ShopSlot			_ShopSlot;

	public override bool IsSelected
	{
		set 
		{
			base.IsSelected = value;
			if( _BlinkRenderer != null )
			{
				if( value )
				{					
					bool bEnabled = SaveGame.UpgradeLevelShield != -1;
					
					_BlinkRenderer.StartAnim(0, true, bEnabled ? _ShopSlot._ColorItemUpgradeActive : _ShopSlot._ColorItemEquipActive, 
													bEnabled ? _ShopSlot._ColorItemUpgradeActive : _ShopSlot._ColorItemEquipNotActive, _BlinkRenderer._Delay );
				}
				else
				{
					_BlinkRenderer.Stop( SaveGame.UpgradeLevelShield < 0 ? _ShopSlot._ColorItemEquipNotActive : _ShopSlot._ColorItemUpgradeNotActive );
				}
			}
		}
	}
}
