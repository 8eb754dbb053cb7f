/*
 * Moves a boss from a scripted entrance to its own control. Start scales the entrance animator
 * speed and divides the sequencer action times by the difficulty's scroll multiplier so they stay
 * in step. SwitchToBossControl then stops the entrance animator and enables the boss animator, the
 * listed enemies and the listed colliders.
 */
using UnityEngine;

public class BossActivation : MonoBehaviour
{
	/// <summary>
	/// Animacja wyjazdu BG dekoracji.
	/// </summary>
	public Animator _DisableAnimator;
	/// <summary>
	/// Animacja włączenia kontroli bossa.
	/// </summary>
	public Animator _EnableAnimator;
	public IDT_FxSequencer _Sequence;
	public Enemy[] _EnemiesToEnable;
	public Collider[] _CollidersToEnable;
	
	
	void Start()
	{
		DifficultyLevel diffInfo = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
		_DisableAnimator.speed = diffInfo.scrollMultiplier;
		foreach (IDT_FxSequencer.ActionData data in _Sequence._Actions)
		{
			// For example, with a multiplier of 2, an action at 4 seconds moves to 2 seconds,
			// matching the doubled animator speed.
			data._Time /= diffInfo.scrollMultiplier;
		}
	}
	
	void SwitchToBossControl()
	{
		_DisableAnimator.enabled = false;
		
		if (_EnableAnimator)
			_EnableAnimator.enabled = true;
		
		foreach (Enemy enemy in _EnemiesToEnable)
			enemy.enabled = true;
		
		foreach (Collider col in _CollidersToEnable)
			col.enabled = true;
		
	}
}
