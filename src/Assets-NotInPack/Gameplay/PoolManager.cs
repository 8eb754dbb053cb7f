/*
 * Central point for creating and removing enemies, bullets and bonuses. Create instantiates the
 * prefab and parents it under this singleton's transform. Remove destroys the object, optionally
 * after a delay. The transform is cached in a static field in Awake, so an instance must have
 * awakened before the static Create methods are used.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : TSingleton<PoolManager>
{	
	public enum ePoolObjectType
	{
		Enemy,
		Bullet,
		Bonus,
	}
	
    public int maxBonuses = 20;
    public int maxBullets = 50;
    public int maxHostileObject = 20;

    public GameObject[] bonusPrefabs;
    public Bullet[] bulletPrefabs;
    public GameObject[] hostileObjectPrefabs;
	public GameObject WavesDir;

	private static Dictionary<Bullet, Bullet[]> bulletsDict;
	private static List<Bullet> activeBulletsList;

	private static Dictionary<GameObject, GameObject[]> bonusesDict;
	private static List<GameObject> activeBonusesList;

	private static List<DelayedRemove> delayedObjects;

	private static Transform m_CoTransform;

	public class DelayedRemove
	{
		public ePoolObjectType type;
		public GameObject gameObject;
		public float delay;
	}

	protected override void Awake()
	{
		base.Awake();
		m_CoTransform = transform;
		Stage.EventQuitGame += EvQuitGame;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Stage.EventQuitGame -= EvQuitGame;
	}

	public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation, ePoolObjectType type)
	{
		GameObject Go = (GameObject)Instantiate(prefab, position, rotation);
		// Parenting under the manager means that deactivating it in EvQuitGame also deactivates
		// objects still parented here.
		Go.transform.parent = m_CoTransform;
		return Go;
	}

	public static Enemy Create(Enemy prefab, Vector3 position, Quaternion rotation)
	{
		Enemy Go = (Enemy)Instantiate(prefab, position, rotation);
		Go.transform.parent = m_CoTransform;
		return Go;
	}

	public static Bullet Create(Bullet prefab, Vector3 position, Quaternion rotation)
	{
		Bullet Go = (Bullet)Instantiate(prefab, position, rotation);
		Go.transform.parent = m_CoTransform;
		return Go;
	}
	
	public static void Remove(Bullet bullet, float delay)
	{
		if (bullet != null && bullet.gameObject != null)
		{
			// Destroy with a delay schedules removal after that many seconds; the null checks skip
			// bullets that were already destroyed.
			Destroy(bullet.gameObject, delay);
		}
	}

	public static void Remove(Bullet bullet)
	{
		if (bullet != null && bullet.gameObject != null)
		{
			Destroy(bullet.gameObject);
		}
	}

	public static void Remove(Enemy enemy)
	{
		if (enemy != null && enemy.gameObject != null)
		{
			Destroy (enemy.gameObject);
		}
    }
    
    public static void Remove(GameObject go, ePoolObjectType type)
	{
		if (go != null)
		{
			Destroy(go);
		}
	}

	private void EvQuitGame()
	{
		// Deactivating this object also deactivates every child still parented under it by Create.
		gameObject.SetActive(false);
	}
}
