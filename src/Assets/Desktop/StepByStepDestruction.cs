/*
 * Swaps objects and spawns effects in order as an enemy's health falls below successive fractions
 * of its starting health. Only the current step is checked, so at most one step fires per frame,
 * and the component disables itself after the last step.
 */
using UnityEngine;

public class StepByStepDestruction : MonoBehaviour 
{
	[System.Serializable]
	public class DestructionStep
	{
		public GameObject _Activate;
		public GameObject _Deactivate;

		[Range(0.0f, 1.0f)]
		public float _HealthThreshold;
		
		public GameObject _ParticleFXPrefab;
		public Transform _ParticleSpawnPlace;
	}
	
	public Enemy _Enemy;
	public DestructionStep[] _Steps;
	
	float m_fMaxHealth = 0.0f;
	int m_nCurrentStep = 0;
	
	void Start () 
	{
		m_fMaxHealth = _Enemy.Health;
	}
	
	void Update () 
	{
		// Example: a starting health of 200 with a threshold of 0.5 fires once health drops below
		// 100.
		if(_Enemy.Health < (m_fMaxHealth * _Steps[m_nCurrentStep]._HealthThreshold))
		{
			_Steps[m_nCurrentStep]._Activate.SetActive(true);
			_Steps[m_nCurrentStep]._Deactivate.SetActive(false);
			
			if(_Steps[m_nCurrentStep]._ParticleFXPrefab)
			{
				TSingleton<FXManager>.singleton.EmitFX(_Steps[m_nCurrentStep]._ParticleFXPrefab, _Steps[m_nCurrentStep]._ParticleSpawnPlace.position);
			}
			
			m_nCurrentStep++;
			
			if(m_nCurrentStep >= _Steps.Length)
			{
				enabled = false;
			}
		}
	}
}
