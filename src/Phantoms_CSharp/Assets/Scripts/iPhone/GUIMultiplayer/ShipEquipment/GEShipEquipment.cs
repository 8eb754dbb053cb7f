/*
 * Shows one ship-equipment item's selection and upgrade state through its child renderers'
 * colours, a BlinkGameObject and an optional DialogInOut. SetSelected stores the selection, then
 * picks a display from the BtnBuyUpgrade state. The two equip states blink while selected. Both
 * active states and MAX stop blinking, show the items, make _InOut follow the selection and use
 * the normal or max colour pair. PlayFXBought plays the optional bought glow and particles.
 */
using UnityEngine;

public class GEShipEquipment : MonoBehaviour
{
	public DialogInOut _InOut = null;
	public BlinkGameObject _Blinker = null;
	public Animator _AnimFXBought = null;
	public ParticleSystem _FXBought = null;
	
	public Color _ColorSelected = Color.white;
	public Color _ColorNotSelected = Color.white;
	public Color _ColorMaxSelected = Color.white;
	public Color _ColorMaxNotSelected = Color.white;
	
	
	private bool m_bIsSelected = false;
	
	
	/// <summary>
	/// m_bIsSelected still holds its false initializer here unless it was set earlier, so the
	/// renderers normally start in _ColorNotSelected.
	/// </summary>
	void Awake()
	{
		Renderer[] p_renderers = GetComponentsInChildren<Renderer>();
		
		for(int i = 0; i < p_renderers.Length; ++i)
		{
			p_renderers[i].material.SetColorKeepAlpha(
				m_bIsSelected ? _ColorSelected : _ColorNotSelected
			);
		}
	}
	
	public void SetSelected(bool bSelected, BtnBuyUpgrade.EState eState)
	{
		m_bIsSelected = bSelected;
		
		switch(eState)
		{
			case BtnBuyUpgrade.EState.EQUIP_CANT:
			{
				InitEquip();
				break;
			}
			
			case BtnBuyUpgrade.EState.EQUIP_CAN:
			{
				InitEquip();
				break;
			}
			
			case BtnBuyUpgrade.EState.ACTIVE_CAN:
			{
				InitActive();
				break;
			}
			
			case BtnBuyUpgrade.EState.ACTIVE_CANT:
			{
				InitActive();
				break;
			}
			
			case BtnBuyUpgrade.EState.MAX:
			{
				InitMax();
				break;
			}
			
			default:
			{
				break;
			}
		}
	}
	
	
	private void InitActive()
	{
		_Blinker.Stop(true);
		_Blinker.SetItemsVisible(true);
		
		if(_InOut)
		{
			_InOut.Visible = m_bIsSelected;
		}
		
		Renderer[] p_renderers = GetComponentsInChildren<Renderer>();
		
		for(int i = 0; i < p_renderers.Length; ++i)
		{
			p_renderers[i].material.SetColorKeepAlpha(
				m_bIsSelected ? _ColorSelected : _ColorNotSelected
			);
		}
	}
	
	private void InitMax()
	{
		_Blinker.Stop(true);
		_Blinker.SetItemsVisible(true);
		
		if(_InOut)
		{
			_InOut.Visible = m_bIsSelected;
		}
		
		Renderer[] p_renderers = GetComponentsInChildren<Renderer>();
		
		for(int i = 0; i < p_renderers.Length; ++i)
		{
			p_renderers[i].material.SetColorKeepAlpha(
				m_bIsSelected ? _ColorMaxSelected : _ColorMaxNotSelected
			);
		}
	}
	
	/// <summary>
	/// Renderers always get _ColorNotSelected here, so in equip states selection shows only through
	/// the blinker starting or stopping.
	/// </summary>
	private void InitEquip()
	{
		_Blinker.SetItemsVisible(false);
		
		if(m_bIsSelected)
		{
			_Blinker.Start();
		}
		else
		{
			_Blinker.Stop(false);
		}
		
		Renderer[] p_renderers = GetComponentsInChildren<Renderer>();
		
		for(int i = 0; i < p_renderers.Length; ++i)
		{
			p_renderers[i].material.SetColorKeepAlpha(_ColorNotSelected);
		}
	}
	
	public void PlayFXBought()
	{
		if(_AnimFXBought != null)
		{
			// Layer -1 with normalized time 0 restarts the Glow state from its beginning each time
			// this is called.
			_AnimFXBought.Play("Glow", -1, 0); 
		}
		
		if(_FXBought != null)
		{
			_FXBought.Play(true);
		}
	}
}
