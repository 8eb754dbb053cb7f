/*
 * While a Player or Wingman collider stays in this trigger, deals _Damage per second in
 * frame-scaled hits and plays the hit effect when _HitFxIndex is set.
 */
using UnityEngine;

public class ConstantLaserDamage : MonoBehaviour
{
	public float _Damage;
	[Range(0.0f, 1.0f)] public float _EnergyShieldPenetration;
	public int _HitFxIndex = -1;

	void OnTriggerStay(Collider other)
	{
		if(other.tag == "Player" || other.tag == "Wingman")
		{
			Player		coPlayer	= other.GetComponent<Player>();
			if(coPlayer)
			{
				coPlayer.TakeDamage(_Damage * Time.deltaTime, coPlayer.Position, _EnergyShieldPenetration);
				if(_HitFxIndex > -1)
				{
					TSingleton<FXManager>.singleton.HitFX(_HitFxIndex, coPlayer.Position);
				}
			}
		}
	}
}
