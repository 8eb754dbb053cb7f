/*
 * On Awake, picks one bonus at random from _Bonuses and sets it; an empty array sets none.
 */
using UnityEngine;

public class EnemyBox : Enemy
{
	public eBonusType[] _Bonuses = new eBonusType[0];

	protected override void Awake()
	{
		base.Awake();

		RandomizeBonus();
	}

	public void RandomizeBonus()
	{
		if (_Bonuses.Length > 0)
		{
			SetBonus(_Bonuses[Random.Range(0, _Bonuses.Length)]);
		}
	}
}
