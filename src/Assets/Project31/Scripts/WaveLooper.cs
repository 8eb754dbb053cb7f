/*
 * Makes an endless stage by looping content forward by the stage length. At start, each enemy,
 * box, tower and star generator among the active children is cloned into an inactive template, and
 * the originals are tracked for culling. Every two seconds, waves that fall behind the camera move
 * forward and reset, and tracked objects behind it are destroyed. Each completed lap raises
 * difficulty and spawns active copies of the templates one lap further along. In no-shooting mode,
 * points are awarded every second instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveLooper : MonoBehaviour
{
    public MapLooper _Map;
    public Transform _CameraPivot;
    /// <summary>
    /// Distance that waves and templates are shifted along z each lap, taken from the map in Start.
    /// </summary>
    float level_length;
    public GameObject[] humans;
    public GameObject[] boxy;
    public GameObject[] towers;
    public GameObject[] star_generators;
    public bool _BezStrzelania;
    public int _PunktowNaSekunde;
    /// <summary>
    /// Seconds accumulated toward the next once-per-second point award.
    /// </summary>
    float points_timer;
    List<Transform> waves = new List<Transform>();
    /// <summary>
    /// Live spawned objects, checked for culling in CheckWaves; destroyed entries are trimmed
    /// first.
    /// </summary>
    List<GameObject> garbage = new List<GameObject>();

    public float _DurabilityMultiplierNormalInc = 1.0f;
    public float _BulletsSpeedMultipierInc = 0.5f;
    public float _ScrollInc = 0.1f;
    public float _DamageMultiplierInc = 1.0f;
    public float _AggressivityScaleInc = 0.1f;
    public float _ScoreMultiplierInc = 1.0f;
    public float _StarsMultiplierInc = 1.0f;

    public static event System.Action<float> FireRateChangedEvent;

    /// <summary>
    /// Static, so it keeps its value across scene loads; Start resets it to 0.
    /// </summary>
    public static float _FireRateLerp = 0;

	void Start ()
    {
        _FireRateLerp = 0.0f;

        level_length = _Map.GetEndlessStageLength();
        Wave[] foundWaves = GetComponentsInChildren<Wave>(false);
        for(int i=0; i!=foundWaves.Length;++i)
        {
            waves.Add(foundWaves[i].transform);
        }
        //store enemy templates
        List<GameObject> tmp = new List<GameObject>();
        Human[] foundHumans = GetComponentsInChildren<Human>(false);
        for (int i = 0; i != foundHumans.Length; ++i)
        {
            // The template is instantiated without a parent, so it sits at the scene root, keeps
            // its world position and is no longer a child this object's later searches would find.
            // It stays inactive and only serves as a source for copies.
            GameObject copy = (GameObject)Instantiate(foundHumans[i].gameObject);
            copy.name = foundHumans[i].gameObject.name + "_source";
            copy.SetActive(false);
            tmp.Add(copy);

            // The original stays active in the scene and is culled once the camera passes it.
            garbage.Add(foundHumans[i].gameObject);
        }
        humans = tmp.ToArray();
        tmp.Clear();

        EnemyBox[] foundBoxes = GetComponentsInChildren<EnemyBox>(false);
        for (int i = 0; i != foundBoxes.Length; ++i)
        {
            GameObject copy = (GameObject)Instantiate(foundBoxes[i].gameObject);
            copy.name = foundBoxes[i].gameObject.name + "_source";
            copy.SetActive(false);
            tmp.Add(copy);

            garbage.Add(foundBoxes[i].gameObject);
        }
        boxy = tmp.ToArray();
        tmp.Clear();

        EnemyCannon[] foundCannons = GetComponentsInChildren<EnemyCannon>(false);
        for (int i = 0; i != foundCannons.Length; ++i)
        {
            GameObject copy = (GameObject)Instantiate(foundCannons[i].gameObject);
            copy.name = foundCannons[i].gameObject.name + "_source";
            copy.SetActive(false);
            tmp.Add(copy);

            garbage.Add(foundCannons[i].gameObject);
        }
        towers = tmp.ToArray();
        tmp.Clear();

        StarsGenerator[] foundStars = GetComponentsInChildren<StarsGenerator>(false);
        for (int i = 0; i != foundStars.Length; ++i)
        {
            GameObject copy = (GameObject)Instantiate(foundStars[i].gameObject);
            copy.name = foundStars[i].gameObject.name + "_source";
            copy.SetActive(false);
            tmp.Add(copy);

            garbage.Add(foundStars[i].gameObject);
        }
        star_generators = tmp.ToArray();

        //lisentners
        Stage.EventEndlessLap += OnLap;

        //repeaters
        InvokeRepeating("CheckWaves",1.0f,2.0f);

        //set proper values in PlayerController
        Player.singleton._BezStrzelania = _BezStrzelania;
	}

    void OnDisable()
    {
        Stage.EventEndlessLap -= OnLap;
    }

    void Update()
    {
        // Points are given once per whole second; the timer goes back to 0, so any fraction past 1
        // s is dropped.
        if( _BezStrzelania && (!TSingleton<Stage>.singleton.isGameOver()) ) 
        {
            points_timer += Time.deltaTime;
            if (points_timer >= 1.0f)
            {
                TSingleton<Stage>.singleton.UpdateTimePoints(_PunktowNaSekunde);
                points_timer = 0.0f;
            }
        }  
    }

    void CheckWaves()
    {
        // A wave more than 20 units behind the camera pivot jumps ahead by one stage length and
        // resets, so it plays again.
        for (int i = 0; i != waves.Count; ++i )
        {
            float distance_to_camera = waves[i].position.z - _CameraPivot.position.z;
            if (distance_to_camera < -20)
            {
                waves[i].Translate(0, 0, level_length);
                Wave wave = waves[i].GetComponent<Wave>();
                if (wave != null)
                {
                    wave.Reset();
                }
            }
        }

        //trim
        for (int i = garbage.Count - 1; i >= 0; --i)
        {
            // Destroyed objects compare equal to null in Unity; removing them first keeps the cull
            // loop from reading a destroyed transform.
            if (garbage[i] == null )
            {
                garbage.RemoveAt(i);
            }
        }

        //cull
        for (int i = garbage.Count-1;i>=0;--i)
        {
            float distance_to_camera = garbage[i].transform.position.z - _CameraPivot.position.z;
            if (distance_to_camera < -20)
            {
                Destroy(garbage[i]);
                garbage.RemoveAt(i);
            }
        }
    }

    void OnLap()
    {
        MonoBehaviour.print("OnLap");
        //forward templates
        TSingleton<Stage>.singleton._DurabilityMultiplierNormal += _DurabilityMultiplierNormalInc;
        TSingleton<Stage>.singleton._BulletsSpeedMultipier += _BulletsSpeedMultipierInc;
        GameCamera.singleton.AddScrollSpeed(_ScrollInc);
        TSingleton<GlobalGameData>.singleton.difficultyNormal.damageMultiplier += _DamageMultiplierInc;

         // The fire-rate factor is clamped to [0, 1]; with an increment of 0.1 it reaches 1 after
         // ten laps and then stays there.
         _FireRateLerp = Mathf.Clamp01(_FireRateLerp + _AggressivityScaleInc);
         if (FireRateChangedEvent != null)
         {
             FireRateChangedEvent(_FireRateLerp);
         }
             
        TSingleton<GlobalGameData>.singleton.difficultyNormal.scoreMultiplier += _ScoreMultiplierInc;
        TSingleton<GlobalGameData>.singleton.difficultyNormal.starsMultiplier += _StarsMultiplierInc;

        //clone templates
        for (int i = 0; i != humans.Length; ++i)
        {
            // The template itself moves forward one stage length, so every later lap places its
            // copies one lap further on.
            Vector3 pos = humans[i].transform.position;
            pos.z += level_length;
            humans[i].transform.position = pos;
            GameObject copy = (GameObject)Instantiate(humans[i],pos,humans[i].transform.localRotation);
            copy.SetActive(true);
            garbage.Add(copy);
        }

        for (int i = 0; i != boxy.Length; ++i)
        {
            Vector3 pos = boxy[i].transform.position;
            pos.z += level_length;
            boxy[i].transform.position = pos;
            GameObject copy = (GameObject)Instantiate(boxy[i], pos, boxy[i].transform.localRotation);
            //recalculate bonus randomize
            EnemyBox box = copy.GetComponent<EnemyBox>();
            if( box != null )
            {
                box.RandomizeBonus();
            }
            copy.SetActive(true);
            garbage.Add(copy);
        }

        for (int i = 0; i != towers.Length; ++i)
        {
           
            Vector3 pos = towers[i].transform.position;
            pos.z += level_length;
            towers[i].transform.position = pos;
            GameObject copy = (GameObject)Instantiate(towers[i], pos, towers[i].transform.localRotation);
            copy.SetActive(true);
            garbage.Add(copy);
        }

        for (int i = 0; i != star_generators.Length; ++i)
        {
            Vector3 pos = star_generators[i].transform.position;
            pos.z += level_length;
            star_generators[i].transform.position = pos;
            GameObject copy = (GameObject)Instantiate(star_generators[i], pos, star_generators[i].transform.localRotation);
            copy.SetActive(true);
            garbage.Add(copy);
        }
    }
}
