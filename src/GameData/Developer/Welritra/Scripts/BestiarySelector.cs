/*
 * Shows or hides a card's bottom bars. They start transparent and fade in or out when selection is
 * enabled or disabled.
 */
using UnityEngine;

public class BestiarySelector : MonoBehaviour
{
	public BestiaryCard _Card;

	public SpriteRenderer[] _BarBottom;

	public SpriteRenderer _CardSprite;

	public TextMesh _Number;

	private Color bar_color_org;

	private void Awake()
	{
		// Every bar uses the first bar's color as its base, so the array needs at least one entry.
		// Multiplying by 1 restores that base alpha, which is not necessarily 1.
		bar_color_org = _BarBottom[0].color;
		for (int i = 0; i != _BarBottom.Length; i++)
		{
			_BarBottom[i].color = bar_color_org * new Color(1f, 1f, 1f, 0f);
		}
	}

	private void OnDestroy()
	{
	}

	public void EnableSelection()
	{
		for (int i = 0; i != _BarBottom.Length; i++)
		{
			Go.killAllTweensWithTarget(_BarBottom[i]);
			// The fade-in takes 0.1 s with ease-out, and the fade-out takes 0.05 s with ease-in.
			Go.to(_BarBottom[i], 0.1f, new GoTweenConfig().colorProp("color", bar_color_org * new Color(1f, 1f, 1f, 1f)).setEaseType(GoEaseType.QuadOut));
		}
	}

	public void DisableSelection()
	{
		for (int i = 0; i != _BarBottom.Length; i++)
		{
			Go.killAllTweensWithTarget(_BarBottom[i]);
			Go.to(_BarBottom[i], 0.05f, new GoTweenConfig().colorProp("color", bar_color_org * new Color(1f, 1f, 1f, 0f)).setEaseType(GoEaseType.QuadIn));
		}
	}
}
