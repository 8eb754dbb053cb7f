/*
 * Holds inspector-set colours for upgrade entries as not-selected/selected pairs for five states:
 * available, unavailable, can equip, can't equip and max. All default to white, and there is no
 * logic here.
 */
using UnityEngine;

public class UpgradeStatesColor : MonoBehaviour
{
	public Color _ColorAvailableNotSelected = Color.white;

	public Color _ColorAvailableSelected = Color.white;

	public Color _ColorUnavailableNotSelected = Color.white;

	public Color _ColorUnavailableSelected = Color.white;

	public Color _ColorCanEquipNotSelected = Color.white;

	public Color _ColorCanEquipSelected = Color.white;

	public Color _ColorCantEquipNotSelected = Color.white;

	public Color _ColorCantEquipSelected = Color.white;

	public Color _ColorMaxNotSelected = Color.white;

	public Color _ColorMaxSelected = Color.white;
}
