/*
 * Waits until the camera comes within SpawnDistance along z of this object, then emits a burst of
 * stars at its position and destroys itself. The star count is StarsToSpawn scaled by the selected
 * difficulty's stars multiplier and then floored. A coarse check of this object's fast_pos index
 * against the camera's own skips the distance test while the object is more than 15 steps ahead.
 */
using UnityEngine;

public class StarsGenerator : MonoBehaviour {

	public int StarsToSpawn;
	public float SpawnDistance = 5;
	public float StarsSpread = 1;

	int fast_pos = 0;

	void Start () {
		fast_pos = GameCamera.singleton.DistanceToFastPos (transform.position.z);
	}

	void OnEnable()
	{
		if (GameCamera.singleton != null)
		fast_pos = GameCamera.singleton.DistanceToFastPos (transform.position.z);
	}

	void Update () {
		int dist = fast_pos - GameCamera.singleton.fast_pos;
		if (dist > 15) return;

		if (transform.position.z - GameCamera.singleton.Position.z < SpawnDistance)
		{
			BonusManager.singleton.EmitStarsBold(transform.position, GetStartNo (), StarsSpread, true);
			Destroy(gameObject);
		}
	
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.5f);
		Gizmos.DrawLine(transform.position, transform.position - Vector3.forward * SpawnDistance);
		Gizmos.DrawSphere(transform.position - Vector3.forward * SpawnDistance, 0.1f);
	}

	public int GetStartNo()
	{
		float fMultiplier = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel (GameSettings.SelectedDifficulty).starsMultiplier;
		// Example: 10 stars with a multiplier of 1.5 gives 15, and with 0.75 gives 7.
		return Mathf.FloorToInt (StarsToSpawn * fMultiplier);
	}

	public int DebugGetStartNo(float fStarsMultiplier)
	{
		return Mathf.FloorToInt (StarsToSpawn * fStarsMultiplier);
	}
}
