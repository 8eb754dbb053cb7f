/*
 * Pools AudioSource clones per registered effect prefab and plays them on request, keyed by the
 * prefab GameObject. Awake builds the lookup from _SfxPrefabs and subscribes to star-collection,
 * volume and game-end events; the public Play overloads find the prefab's SfxData and forward to
 * its matching method along with the current global effects volume. Each SfxData keeps an active
 * and a free list of sources, throttles requests by _MinDeltaTime, and grows or recycles its pool
 * on demand. Star pickups raise the pitch step by step, and Update resets it after a quiet delay.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SfxManager : TSingleton<SfxManager>
{
    [Serializable]
    public class SfxData
    {
        [HideInInspector]
            public string _Name;
        /// <summary>
        /// Cap on clones; at the cap no new source is created, and a request finds no free source
        /// unless _ForcePlay lets one be recycled.
        /// </summary>
        public int _MaxNumSfxPlaying = 10;
            /// <summary>
            /// Minimum seconds between plays; e.g. with 0.1 and a play at 3.00, a request at 3.05
            /// is ignored and one at 3.11 plays.
            /// </summary>
            public float _MinDeltaTime = 0.1f;
            private float m_fLastPlayedTime = 0.0f;
            private AudioSource m_COAudio;
        public GameObject _PrefabSfx;
            private float m_fInitVolume;
            private Transform m_COParent;
            private List<AudioSource> m_vListSfxActive = new List<AudioSource>();
            private List<AudioSource> m_vListSfxNotActive = new List<AudioSource>();
        /// <summary>
        /// When true, a request with every pooled source busy restarts the one furthest into its
        /// clip instead of being dropped.
        /// </summary>
        public bool _ForcePlay;
        /// <summary>
        /// Random pitch and volume multiplier from the ranges below are applied after each play
        /// method sets its own values, so the random pitch replaces any passed pitch.
        /// </summary>
        public bool _OverridePitchAndVolume;
            public Vector2 _MinMaxPitch = new Vector2(1.0f,1.0f);
            public Vector2 _MinMaxVolume = new Vector2(1.0f,1.0f);
            public int NumNotActiveSfx   { get { return m_vListSfxNotActive.Count; } }
            public float InitVolume      { get { return m_fInitVolume; } }
            public bool IsMaxNumSfxPlaying{ get { return m_vListSfxActive.Count >= _MaxNumSfxPlaying; } }
            /// <summary>
            /// Must run before any play; it reads the prefab's AudioSource volume, so the prefab
            /// needs one.
            /// </summary>
            public void Init(Transform coParent)
            {
                m_fInitVolume = _PrefabSfx.audio.volume;
                m_COParent = coParent;
            }
            private void CheckListSfxCompleted(List<AudioSource> vActive,List<AudioSource> vNotActive)
            {
                // Walks backwards so RemoveAt does not shift unvisited entries; the remaining
                // active sources keep their order, so index 0 stays the earliest started.
                for(int n=vActive.Count-1;n>=0;n--)
                {
                    if(!vActive[n].isPlaying)
                    {
                        vNotActive.Add(vActive[n]);
                        vActive.RemoveAt(n);
                    }
                }
            }
            private void UpdateAudioList()
            {
                // Finished sources are reclaimed only when none are free, and at most one clone is
                // created per call while under the cap.
                if (m_vListSfxNotActive.Count == 0)
                {
                    CheckListSfxCompleted(m_vListSfxActive, m_vListSfxNotActive);
                    if (m_vListSfxNotActive.Count == 0 && m_vListSfxActive.Count < _MaxNumSfxPlaying)
                    {
                        GameObject goSFX = Instantiate(_PrefabSfx) as GameObject;
                        goSFX.transform.parent = m_COParent;
                        m_vListSfxNotActive.Add(goSFX.audio);
                    }
                }

                // Ties use >=, so the later entry wins; e.g. times 0.2, 1.5, 0.7 pick index 1,
                // which moves to the free list still playing and restarts when played.
                if(_ForcePlay && m_vListSfxNotActive.Count == 0 && m_vListSfxActive.Count > 0)
                {
                    CheckListSfxCompleted(m_vListSfxActive, m_vListSfxNotActive);
                    float fMaxTime=0.0f;
                    int nIndexLong=0;
                    for(int n=0;n<m_vListSfxActive.Count;n++)
                    {
                        if(m_vListSfxActive[n].time >= fMaxTime)
                        {
                            fMaxTime = m_vListSfxActive[n].time;
                            nIndexLong = n;
                        }
                    }
                    m_vListSfxNotActive.Add(m_vListSfxActive[nIndexLong]);
                    m_vListSfxActive.RemoveAt(nIndexLong);
                }
            }
            private void SetupChannel(int nChannel)
            {
                if(_OverridePitchAndVolume)
                {
                	m_vListSfxNotActive[nChannel].pitch  = UnityEngine.Random.Range(_MinMaxPitch.x,_MinMaxPitch.y);
                    // Multiplies rather than sets, so it scales whatever volume the caller just
                    // assigned.
                    m_vListSfxNotActive[nChannel].volume*= UnityEngine.Random.Range(_MinMaxVolume.x,_MinMaxVolume.y);
                }
            }
            public void Play()
            {
                // Throttled requests are dropped, not queued; m_fLastPlayedTime advances only when
                // a source actually plays.
                if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
                {
                    UpdateAudioList();
                    if (m_vListSfxNotActive.Count > 0)
                    {
                        // This overload sets no volume, so the source keeps the volume left from
                        // its last use or from the prefab.
                        SetupChannel(0);
                        m_vListSfxNotActive[0].Play();
                        m_fLastPlayedTime = Time.time;
                        m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                        m_vListSfxNotActive.RemoveAt(0);
                    }
                }
            }
        public void Play(float fMaxVolume)
        {
            if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
            {
                UpdateAudioList();
                if (m_vListSfxNotActive.Count > 0)
                {
                    // Effective volume is the prefab's authored volume times the global level,
                    // e.g. 0.6 × 0.5 = 0.3.
                    m_vListSfxNotActive[0].volume = m_fInitVolume * fMaxVolume;
                    SetupChannel(0);
                    m_vListSfxNotActive[0].Play();
                    m_fLastPlayedTime = Time.time;
                    m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                    m_vListSfxNotActive.RemoveAt(0);
                }
            }
        }
        public void Play(Vector3 vPosition,float fMaxVolume)
            {
                if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
                {
                    UpdateAudioList();
                    if (m_vListSfxNotActive.Count > 0)
                    {
                        m_vListSfxNotActive[0].volume = m_fInitVolume*fMaxVolume;
                        SetupChannel(0);
                        // Places the pooled clone at the requested point before it starts.
                        m_vListSfxNotActive[0].transform.position = vPosition;
                        m_vListSfxNotActive[0].Play();
                        m_fLastPlayedTime = Time.time;
                        m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                        m_vListSfxNotActive.RemoveAt(0);
                    }
                }
            }
            public void PlayVolume(float fVolume,float fMaxVolume)
            {
                if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
                {
                    UpdateAudioList();
                    if (m_vListSfxNotActive.Count > 0)
                    {
                        // Uses the caller's volume directly instead of the prefab's authored
                        // volume.
                        m_vListSfxNotActive[0].volume = fVolume*fMaxVolume;
                        SetupChannel(0);
                        m_vListSfxNotActive[0].Play();
                        m_fLastPlayedTime = Time.time;
                        m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                        m_vListSfxNotActive.RemoveAt(0);
                    }
                }
            }
            public void PlayPitch(float fPitch,float fMaxVolume)
            {
                if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
                {
                    UpdateAudioList();
                    if (m_vListSfxNotActive.Count > 0)
                    {
                        m_vListSfxNotActive[0].volume = m_fInitVolume*fMaxVolume;
                        m_vListSfxNotActive[0].pitch = fPitch;
                        SetupChannel(0);
                        m_vListSfxNotActive[0].Play();
                        m_fLastPlayedTime = Time.time;
                        m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                        m_vListSfxNotActive.RemoveAt(0);
                    }
                }
            }
            public void PlayVolumePitch(float fVolume,float fMaxVolume,float fPitch)
            {
                if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
                {
                    UpdateAudioList();
                    if (m_vListSfxNotActive.Count > 0)
                    {
                        m_vListSfxNotActive[0].volume = fVolume*fMaxVolume;
                        m_vListSfxNotActive[0].pitch = fPitch;
                        SetupChannel(0);
                        m_vListSfxNotActive[0].Play();
                        m_fLastPlayedTime = Time.time;
                        m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                        m_vListSfxNotActive.RemoveAt(0);
                    }
                }
            }
        /// <summary>
        /// Runs the same steps as PlayVolumePitch; whether a busy source is recycled still depends
        /// on _ForcePlay.
        /// </summary>
        public void PlayVolumePitchForced(float fVolume,float fMaxVolume,float fPitch)
        {
            if (Time.time - m_fLastPlayedTime > _MinDeltaTime)
            {
                UpdateAudioList();
                if (m_vListSfxNotActive.Count > 0)
                {
                    m_vListSfxNotActive[0].volume = fVolume*fMaxVolume;
                    m_vListSfxNotActive[0].pitch = fPitch;
                    SetupChannel(0);
                    m_vListSfxNotActive[0].Play();
                    m_fLastPlayedTime = Time.time;
                    m_vListSfxActive.Add(m_vListSfxNotActive[0]);
                    m_vListSfxNotActive.RemoveAt(0);
                }
            }
        }
            public void StopSfx(int nIndex)
            {
                // Indexes the active list, whose entry 0 is the earliest started still tracked; an
                // index at or past its count is ignored.
                if(nIndex < m_vListSfxActive.Count)
                {
                    m_vListSfxActive[nIndex].Stop();
                    m_vListSfxNotActive.Add(m_vListSfxActive[nIndex]);
                    m_vListSfxActive.RemoveAt(nIndex);
                }
            }
    }

    /// <summary>
    /// 
    /// 
    /// OBSERVER
    /// 
    /// 
    /// </summary>
    public GameObject       _SfxGameCompleted;
    public GameObject       _SfxGameOver;
    /// <summary>
    /// Star pickups play at a pitch that starts at x, rises by _StarCollectPitchStep per pickup up
    /// to y, and returns to x after _StarCollectPitchResetDelay seconds without a pickup; e.g. 1,
    /// 1.2, 1.4 up to 2.
    /// </summary>
    public Vector2          _StarCollectMinMaxPitch = Vector2.one;
    public float            _StarCollectPitchStep = 0.2f;
    public float            _StarCollectPitchResetDelay= 1.0f;
    public SfxData[]        _SfxPrefabs;
    /// <summary>
    /// Global effects volume, updated by the GameSettings event and passed into every SfxData play;
    /// sources already playing keep their volume.
    /// </summary>
    private float           m_fMaxVolume = 1.0f;
    private float           m_fStarColletedPitch=0.0f;
    private float           m_fStarCollectedPitchTimer=0.0f;
    private Transform       m_COTransform;
    
    /// <summary>
    /// Maps each registered prefab to its pool; the public Play overloads do nothing for a prefab
    /// missing here.
    /// </summary>
    private Dictionary<GameObject,SfxData> m_vSfxDictionary = new Dictionary<GameObject, SfxData>();
    protected override void Awake()
    {
        base.Awake();
        // Only the instance equal to singleton sets up pools and subscriptions, and OnDestroy
        // applies the same check before unsubscribing.
        if(this == singleton)
        {
            m_COTransform = transform;
            m_fMaxVolume = GameSettings.SfxVolume;
            m_fStarColletedPitch = _StarCollectMinMaxPitch.x;
            for (int n = 0; n < _SfxPrefabs.Length; n++)
            {
                _SfxPrefabs[n].Init(m_COTransform);
                // Dictionary.Add throws on a repeated key, so each entry needs a distinct
                // _PrefabSfx.
                m_vSfxDictionary.Add(_SfxPrefabs[n]._PrefabSfx, _SfxPrefabs[n]);
            }
            BonusStar.EventStarCollected += EvCollectedStar;
            GameSettings.EventSfxMaxVolumeChanged += EvSfxMaxVolumeChanged;
            Stage.EventGameOver += EvGameOver;
            Stage.EventGameCompleted += EvGameCompleted;
            
            // Update is needed only while the star pitch reset countdown runs, so the component
            // stays disabled until a star is collected.
            enabled = false;
        }
    }
    protected override void OnDestroy()
    {
        if(this == singleton)
        {
            BonusStar.EventStarCollected -= EvCollectedStar;
            GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;
            Stage.EventGameOver -= EvGameOver;
            Stage.EventGameCompleted -= EvGameCompleted;
        }

        base.OnDestroy();
    }
    void Update()
    {
        // Counts down the delay; on expiry the pitch returns to the minimum and Update is switched
        // off again.
        if(m_fStarCollectedPitchTimer > 0)
        {
            m_fStarCollectedPitchTimer -= Time.deltaTime;
            if(m_fStarCollectedPitchTimer <= 0)
            {
                m_fStarColletedPitch = _StarCollectMinMaxPitch.x;
                enabled = false;
            }
        }
    }
    private float GetInitVolume(GameObject goSfxPrefab)
    {
        // Returns the prefab's authored volume when registered, otherwise 1.
        if(goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
            return m_vSfxDictionary[goSfxPrefab].InitVolume;
        return 1.0f;
    }
    private void EvCollectedStar(BonusStar coStar)
    {
        // The star's prefab must be registered, as the indexer is used without a check; at the cap
        // the earliest started clone is stopped to make room.
        if( m_vSfxDictionary[coStar._PrefabSfxOnCollected].IsMaxNumSfxPlaying)
        {
            m_vSfxDictionary[coStar._PrefabSfxOnCollected].StopSfx(0);
        }
        // Plays with the current pitch before stepping it, so the first pickup uses the minimum.
        Play( m_fStarColletedPitch, coStar._PrefabSfxOnCollected );
        // Each pickup restarts the reset countdown and re-enables Update.
        m_fStarCollectedPitchTimer = _StarCollectPitchResetDelay;
        m_fStarColletedPitch = Mathf.Clamp(m_fStarColletedPitch+_StarCollectPitchStep,_StarCollectMinMaxPitch.x,_StarCollectMinMaxPitch.y);
        enabled = true;
    }
    private void EvSfxMaxVolumeChanged(float fMaxVolume)
    {
        m_fMaxVolume = fMaxVolume;
    }

    private void EvGameOver()
    {
        Play( _SfxGameOver );
    }
    private void EvGameCompleted()
    {
        Play( _SfxGameCompleted );
    }
    /// <summary>
    /// Null or unregistered prefabs are ignored silently here and in every overload below.
    /// </summary>
    public void Play(GameObject goSfxPrefab)
    {
        if( goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
        {
            m_vSfxDictionary[goSfxPrefab].Play( m_fMaxVolume );   
        }
        else
        {

        }
    }
    public void Play(GameObject goSfxPrefab, Vector3 vPosition)
    {
        if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
        {
            m_vSfxDictionary[goSfxPrefab].Play(vPosition, m_fMaxVolume);
        }
        else
        {

        }
    }
    /// <summary>
    /// Argument order selects the meaning: prefab then float is a volume, float then prefab is a
    /// pitch.
    /// </summary>
    public void Play(GameObject goSfxPrefab,float fVolume)
    {
        if( goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
        {
            m_vSfxDictionary[goSfxPrefab].PlayVolume(fVolume,m_fMaxVolume);   
        }
        else
        {

        }
    }
    public void Play(float fPitch,GameObject goSfxPrefab)
    {
        if( goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
        { 
            m_vSfxDictionary[goSfxPrefab].PlayPitch(fPitch,m_fMaxVolume);   
        }
        else
        {

        }
    }
    public void Play(GameObject goSfxPrefab,float fVolume,float fPitch)
    {
        if( goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
        {
            m_vSfxDictionary[goSfxPrefab].PlayVolumePitch(fVolume,m_fMaxVolume,fPitch);   
        }
        else
        {

        }
    }
    public void PlayForced(GameObject goSfxPrefab,float fVolume,float fPitch)
    {
        if( goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab))
        {
            m_vSfxDictionary[goSfxPrefab].PlayVolumePitchForced(fVolume,m_fMaxVolume,fPitch);   
        }
        else
        {

        }
    }
    void OnDrawGizmosSelected()
    {
        
        // Refreshes the hidden _Name labels in the editor from the clip name, or [Empty] when the
        // prefab, its AudioSource or its clip is missing.
        foreach(SfxData sfx in _SfxPrefabs)
        {
            if( sfx._PrefabSfx && sfx._PrefabSfx.audio && sfx._PrefabSfx.audio.clip)
            {
                sfx._Name = sfx._PrefabSfx.audio.clip.name;
            }
            else
            {
                sfx._Name = "[Empty]";
            }
        }
    }
}
