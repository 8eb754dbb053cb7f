/*
 * Streams a tiled level along Z. At Start each tile gets a list of scene objects (renderers,
 * particles, enemies, humans) chosen by Z position, and ShowTile switches a tile and its list
 * together. After the first start event, SetTiles runs on a timer: it shows level tiles near the
 * camera, and once the last one has passed, it recycles boss tiles forward as an endless loop.
 * When the boss is destroyed, the timer stops, the boss tiles are cut at the first one outside the
 * camera's view, and the final tiles are placed after the cut. Update separately scrolls the boss
 * tiles at a smoothed speed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapLooper : MonoBehaviour
{
    public Transform _CameraTransform;

    public Transform[] _LevelTiles;
    public Transform[] _BossTiles;
    public Transform[] _FinalTiles;

    public float _ViewDistance;
    public float _UpdateInterval = 1f;
    public Vector3 _BossTileTranslation;
    public Vector3 _FinalTilesTranslation;

    public bool _CombineTerrainTiles;
    public bool _ReparentTerrainObjects;

    /// <summary>
    /// Two-step switch. m_LastLevelTile is set once the last level tile comes into view, and m_Boss
    /// once that tile leaves view again.
    /// </summary>
    private bool m_LastLevelTile = false;
    private bool m_Boss = false;
    private List<Transform> m_AllTiles;
    private bool m_bInitialized;

    private float m_fBossTilesTargetScrollSpeed;
    private float m_fBossTilesScrollSpeed;
    private float m_fBossTilesScrollChangeVel;
    private float m_fBossTilesScrollSmoothTime;

    /// <summary>
    /// Maps each tile's GameObject to the scene objects shown and hidden with it. Start adds a key
    /// for every tile in the three arrays.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> m_SceneObjectsDictionary = new Dictionary<GameObject, List<GameObject>>();

    //-----------------------------------------------------------------
    void Awake()
    {
	    // This subscription is made in Awake rather than OnEnable, so boss destruction is handled
	    // even while the component is disabled.
	    Stage.EventBossDestroyed += BossDestroyedEvent;
    }
    //-----------------------------------------------------------------
	void OnEnable()
	{
		Intro.EventIntroStarted		+= EvStartGame;
		Stage.EventStartGame		+= EvStartGame;
		Stage.EventGameOver			+= EvGameOver;
		Stage.EventQuitGame			+= EvQuitGame;

		DialogGamePanel.EventBtnNextPressed	+= EvQuitGame;
	}
    //-----------------------------------------------------------------
	void OnDisable()
	{
		Intro.EventIntroStarted		-= EvStartGame;
		Stage.EventStartGame		-= EvStartGame;
		Stage.EventGameOver			-= EvGameOver;
		Stage.EventQuitGame			-= EvQuitGame;

		DialogGamePanel.EventBtnNextPressed	-= EvQuitGame;
	}
    //-----------------------------------------------------------------
    void SetupTiles()
    {
	    // Scene objects are attached before the final tiles move, so they are matched against the
	    // original positions. Each final tile is then pushed 1000 units along Z and attached by
	    // its own position to the first tile in m_AllTiles whose Z plus 10 reaches it, which can
	    // be the tile itself.
	    AttachSceneObjects();

	    // push stages to Z+ 1000.0
	    foreach( Transform t in _FinalTiles )
	    {
            Vector3 pos = t.position;
		    pos.z += 1000.0f;
		    t.position = pos;

		    AttachObject( t.gameObject, t.position.z - 2.5f );
	    }
    }
    //-----------------------------------------------------------------
    void OnDestroy()
    {
	    Stage.EventBossDestroyed -= BossDestroyedEvent;
    }
    //-----------------------------------------------------------------
    void Start()
    {
	    if( QualityManager._ForceReparentObjects )
		    _ReparentTerrainObjects = true;

	    // The order built here (level, boss, final) is the order AttachObject searches.
	    // Dictionary.Add throws if one Transform appears twice across the arrays. The entries must
	    // exist before SetupTiles, because AttachObject indexes them directly.
	    m_AllTiles = new List<Transform>( _LevelTiles );
	    foreach( Transform t in _LevelTiles )
	    {
		    m_SceneObjectsDictionary.Add( t.gameObject, new List<GameObject>() );
	    }
	    foreach( Transform t in _BossTiles )
	    {
		    m_SceneObjectsDictionary.Add( t.gameObject, new List<GameObject>() );
		    m_AllTiles.Add( t );
	    }
	    foreach( Transform t in _FinalTiles )
	    {
		    m_SceneObjectsDictionary.Add( t.gameObject, new List<GameObject>() );
		    m_AllTiles.Add( t );
	    }

	    SetupTiles();
    }
    //-----------------------------------------------------------------
    void Update()
    {
	    // Boss tiles move only while the current speed differs from the target by more than
	    // float.Epsilon. SmoothDamp eases the speed toward the target over
	    // m_fBossTilesScrollSmoothTime.
	    if( Mathf.Abs( m_fBossTilesTargetScrollSpeed - m_fBossTilesScrollSpeed ) > float.Epsilon )
	    {
		    float		bossTilesDt = Time.deltaTime;

		    m_fBossTilesScrollSpeed = Mathf.SmoothDamp( m_fBossTilesScrollSpeed, 
			    m_fBossTilesTargetScrollSpeed, ref m_fBossTilesScrollChangeVel, 
			    m_fBossTilesScrollSmoothTime );

		    foreach( Transform t in _BossTiles )
		    {
			    Vector3 pos = t.position;
			    pos.z -= m_fBossTilesScrollSpeed * bossTilesDt;
			    t.position = pos;
		    }
	    }
    }
    //-----------------------------------------------------------------
    void Init()
    {
	    // all tiles have to init!
	    foreach( Transform t in m_AllTiles )
	    {
		    // ShowTile acts only when the state changes. Switching each tile on and then off
		    // therefore runs every tile and its attached objects through activation and leaves
		    // them hidden, as far as ActivateTile allows.
		    ShowTile( t.gameObject, true );
		    ShowTile( t.gameObject, false );
	    }

	    SetTiles();
	    // The first pass runs at once, then again every _UpdateInterval seconds until
	    // BossDestroyedEvent cancels it.
	    InvokeRepeating( "SetTiles", _UpdateInterval, _UpdateInterval );
    }
    //-----------------------------------------------------------------
    void SetTiles()
    {
	    float		viewDistance = _ViewDistance;

	    if( Stage._IntroStage )
	    {
            Quaternion rotation = _CameraTransform.rotation;
		    Vector3 aux = rotation.eulerAngles;
		    float		pitchFactor;

		    // In the intro stage, the view distance follows the camera pitch and is written back
		    // to _ViewDistance. A pitch of 45 or less gives 38, 80 or more gives 25, and 62.5
		    // gives 31.5.
		    pitchFactor = Mathf.InverseLerp( 45.0f, 80.0f, aux.x );
		    viewDistance  = _ViewDistance = Mathf.Lerp( 38.0f, 25.0f, pitchFactor );
	    }


	    if( !m_Boss )
	    {
		    for( int i = 0; i < _LevelTiles.Length; i++ )
		    {
			    // A level tile is shown while its Z distance from the camera, in either direction,
			    // is less than viewDistance.
			    if( Mathf.Abs( _LevelTiles[i].position.z - _CameraTransform.position.z ) < viewDistance )
			    {
				    ShowTile( _LevelTiles[i].gameObject, true );

				    // The first time the last level tile is in view, the wreck sub-stage advances
				    // once and every boss tile is shown.
				    if( i == _LevelTiles.Length - 1 )
				    {
					    if( !m_LastLevelTile && WrecksManager.singleton )
					    {
						    WrecksManager.singleton.NextSubStage();
					    }

					    foreach( Transform t in _BossTiles )
					    {
						    if( !m_LastLevelTile )
						    {
							    ShowTile( t.gameObject, true );
						    }
					    }
					    m_LastLevelTile = true;
				    }
			    }
			    else
			    {
				    ShowTile( _LevelTiles[i].gameObject, false );

				    // When the last level tile drops out of view after having been seen, the
				    // looper switches to boss mode for good.
				    if( i == _LevelTiles.Length - 1 )
				    {
					    if( m_LastLevelTile )
					    {
						    m_Boss = true;

						    if( WrecksManager.singleton )
						    {
							    WrecksManager.singleton.NextSubStage();
						    }
					    }
				    }
			    }
		    }
	    }
	    else
	    {
		    for( int i = 0; i < _BossTiles.Length; i++ )
		    {
			    // A boss tile more than viewDistance behind the camera jumps forward by the full
			    // chain length. Example: with four tiles and a translation of (0, 0, 20), it moves
			    // 80 units and lands past the other three.
			    if( _CameraTransform.position.z - _BossTiles[i].position.z > viewDistance ) 
			    {
				    _BossTiles[i].localPosition += _BossTileTranslation * ( float )( _BossTiles.Length );

				    // EndlessLoop fires when the tile at index Length - 3 is recycled, or index 0
				    // with fewer than three tiles. With four tiles that is index 1.
				    if( i == Mathf.Max( 0, _BossTiles.Length - 3 ) )
				    {
					    Stage.singleton.EndlessLoop();
				    }
			    }
		    }
	    }
    }
    //-----------------------------------------------------------------
    void ShowTile( GameObject tile, bool show )
    {
	    // Attached objects follow only when the tile's own state changes. The dictionary indexer
	    // throws for a tile that was never registered, and destroyed objects are skipped by
	    // Unity's null check.
	    if( tile.activeSelf != show )
	    {
		    ActivateTile( tile, show );

		    List<GameObject> gameObjects = m_SceneObjectsDictionary[ tile ];
		    foreach( GameObject g in gameObjects )
		    {
			    if( g )
				    ActivateTile( g, show );
		    }
	    }
    }
    //-----------------------------------------------------------------
    void AttachObject( GameObject game_object, float pos_z )
    {
	    if( game_object.activeInHierarchy )
	    {
		    // Picks the first tile in list order whose Z plus 10 is at least pos_z. Example: tiles
		    // at 0, 20 and 40 in that order and pos_z 25: 25 > 10, then 25 <= 30, so the tile at
		    // 20 is chosen. Objects that match no tile, or are inactive in the hierarchy, stay
		    // unattached.
		    for( int i = 0; i < m_AllTiles.Count; i++ )
		    {
			    Transform obj = m_AllTiles[ i ];

			    if( pos_z <= obj.position.z + 10.0f )
			    {
				    m_SceneObjectsDictionary[ obj.gameObject ].Add( game_object );
				    break;
			    }
		    }
	    }
    }
    //-----------------------------------------------------------------
    void AttachObject( Renderer rend )
    {
	    AttachObject( rend.gameObject, rend.bounds.min.z );
    }
    //-----------------------------------------------------------------
    void BossDestroyedEvent()
    {
	    if( _BossTiles.Length > 0 && _FinalTiles.Length > 0 )
	    {
		    // Stops the streaming timer so that boss tiles are not recycled while the cut is set
		    // up.
		    CancelInvoke( "SetTiles" );

		    if( WrecksManager.singleton )
		    {
			    WrecksManager.singleton.NextSubStage();
		    }

		    //------------------------------------------
		    // order tile sections by Z
		    int	boss_tiles = _BossTiles.Length;
		    Transform[] sorted_boss_tiles = new Transform[ boss_tiles ];

		    for( int i = 0; i < boss_tiles; i++ )
		    {
			    sorted_boss_tiles[ i ] = _BossTiles[ i ];
		    }

		    // A swap sort orders the copies by ascending world Z. The _BossTiles array keeps its
		    // own order.
		    for( int i = 0; i < boss_tiles; i++ )
		    {
			    for( int j = i + 1; j < boss_tiles; j++ )
			    {
				    if( sorted_boss_tiles[ j ].position.z < sorted_boss_tiles[ i ].position.z )
				    {
					    Transform aux = sorted_boss_tiles[ i ];
					    sorted_boss_tiles[ i ] = sorted_boss_tiles[ j ];
					    sorted_boss_tiles[ j ] = aux;
				    }
			    }
		    }

		    //------------------------------------------
		    // Find boss section to disable (cut)
		    Vector3 scaledBossTile = Vector3.Scale( this.transform.lossyScale, _BossTileTranslation );
		    // The stride is first scaled by this object's lossy scale so it can be compared with
		    // world positions. If no tile gets cut, the final tiles start right after the furthest
		    // boss tile.
		    Vector3 lastTileFreePosition = sorted_boss_tiles[ boss_tiles - 1 ].localPosition;
		    bool hasBeenCut = false;

		    for( int i = 0; i < sorted_boss_tiles.Length; i++ )
		    {
			    Transform tile = sorted_boss_tiles[ i ];

				if( hasBeenCut )
				{
					ShowTile( tile.gameObject, false );

					continue;
				}

			    // check if any boss section (full) is still visible
			    Vector3 roomCheckPosition = tile.position - scaledBossTile * 0.5f;
			    // The first tile whose point half a stride behind it is ahead of the player and
			    // outside the frustum is hidden whole, and every later tile is hidden too.
			    // Example: with a stride of (0, 0, 20) and the tile at local Z 100, the free
			    // position is 80, so the final tiles land at 100 and 120.
			    if( roomCheckPosition.z > Player.singleton.Position.z && !GameCamera.singleton.IsInsideFrustrum( roomCheckPosition ) )
			    {
				    lastTileFreePosition = tile.localPosition - _BossTileTranslation;

				    ShowTile( tile.gameObject, false );

				    hasBeenCut = true;
			    }
			    else
			    {
				    // check if half boss section is still visible
				    roomCheckPosition += scaledBossTile * 0.5f;
				    // Otherwise, if the tile's own position is ahead of the player and out of
				    // view, the tile is halved. Its Z scale is halved, it moves back a quarter
				    // stride, and its texture V scale is halved to match. With the tile at 100, it
				    // ends at 95, the free position is 90, and the final tiles land at 110 and
				    // 130.
				    if( roomCheckPosition.z > Player.singleton.Position.z && !GameCamera.singleton.IsInsideFrustrum( roomCheckPosition ) )
				    {
					    lastTileFreePosition = tile.localPosition - _BossTileTranslation * 0.5f;
					    Vector3 aux = tile.localScale;
					    aux.z *= 0.5f;
					    tile.localScale = aux;
					    tile.localPosition -= _BossTileTranslation * 0.25f;
					    
						Renderer rend = tile.GetComponent<Renderer>();
					    if( rend )
					    {
						    // Renderer.material gives this renderer its own material instance, so
						    // only this tile's texture scale changes.
						    rend.material.SetTextureScale( "_MainTex", new Vector2( 1.0f, 0.5f ) );
					    }
					    hasBeenCut = true;
				    }
			    }
		    }

		    //------------------------------------------
		    // Re-position final tiles
		    for( int i = 0; i < _FinalTiles.Length; i++ )
		    {
			    // Each final tile sits one stride after the previous one, starting one stride past
			    // the free position.
			    _FinalTiles[ i ].localPosition = lastTileFreePosition + _BossTileTranslation * ( i + 1 );

			    ShowTile( _FinalTiles[ i ].gameObject, true );
		    }
	    }
    }
    //-----------------------------------------------------------------
    void AttachRenderers( GameObject go )
    {
	    if( go )
	    {
		    // Mesh renderers attach by the near Z edge of their bounds, and particle systems by
		    // their position minus 2.5. A null go is ignored, so a scene root that Find did not
		    // return is skipped.
		    MeshRenderer[] rends = go.GetComponentsInChildren<MeshRenderer>();
		    foreach( Renderer r in rends )
		    {
			    if( r.gameObject.activeInHierarchy && r.gameObject.activeSelf )
			    {
				    AttachObject( r );
			    }
		    }

			ParticleSystem[] emitters = go.GetComponentsInChildren<ParticleSystem>();
		    foreach( ParticleSystem em in emitters )
		    {
			    AttachObject( em.gameObject, em.transform.position.z - 2.5f );
		    }
	    }
    }

    //-----------------------------------------------------------------
    void AttachSceneObjects()
    {
	    // Terrain
	    GameObject go = GameObject.Find( "/Terrain" );
	    // The leading slash makes GameObject.Find match only root objects.
	    if( go )
	    {
		    AttachRenderers( go );
	    }
	    // Boss
	    go = GameObject.Find( "/Intro" );
	    AttachRenderers( go );

	    // Clouds
	    go = GameObject.Find( "/Bkg/Clouds" );
	    AttachRenderers( go );

	    // Lights
	    go = GameObject.Find( "/Lights" );
	    if( go )
	    {
		    Light[] lights = go.GetComponentsInChildren<Light>();
		    foreach( Light l in lights )
		    {
			    StageLight st = l.gameObject.GetComponent<StageLight>();
			    // A light without a StageLight loses only its Light component. The GameObject and
			    // its renderers stay and are attached below.
			    if( st == null )
			    {
				    Destroy( l );
			    }
		    }
		    AttachRenderers( go );
	    }

	    // Overlay
	    if( _ReparentTerrainObjects )
	    {
		    go = GameObject.Find( "/Bkg/Overlay" );
		    AttachRenderers( go );
	    }

	    Dictionary<GameObject, List<GameObject>>.Enumerator currentTile = m_SceneObjectsDictionary.GetEnumerator();
	    bool hasAnimatedVegetation = true;
	    if( QualityManager._Selected != null )
	    {
		    hasAnimatedVegetation = QualityManager._Selected._AnimatedVegetation;
	    }
	    while( currentTile.MoveNext() )
	    {
		    GameObject bkgTile = currentTile.Current.Key;
		    GameObject[] gameObjects = currentTile.Current.Value.ToArray();
			List<MeshFilter> combines = new List<MeshFilter>();

		    for( int i = 0; i < gameObjects.Length; i++ )
		    {
				MeshFilter		gameObjectFilter = gameObjects[ i ].GetComponent<MeshFilter>();
				WindNode		windNode = gameObjects[ i ].GetComponent<WindNode>();

				if( gameObjectFilter )
				{
					if( !hasAnimatedVegetation || windNode == null )
					{
						combines.Add( gameObjectFilter );
					}
				}
		    }

            // Reparenting makes each attached object a child of its tile, so it moves with the
            // tile. Wave objects are attached after this loop and are not reparented.
            if( _ReparentTerrainObjects )
		    {
			    foreach( GameObject sceneObject in gameObjects )
			    {
                    sceneObject.transform.parent = bkgTile.transform;
                }
		    }
	    }

	    // Wave
	    go = GameObject.Find( "/Wave" );
	    if( go )
	    {
		    Enemy[] enemies = go.GetComponentsInChildren<Enemy>();
		    foreach( Enemy e in enemies )
		    {
			    AttachObject( e.gameObject, e.transform.position.z - 2.5f );
		    }

		    Human[] humans = go.GetComponentsInChildren<Human>();
		    foreach( Human h in humans )
		    {
			    AttachObject( h.gameObject, h.transform.position.z );
		    }

		    AttachRenderers( go );
	    }
    }
    //-----------------------------------------------------------------
    void SetBossLoopScrollSpeed( float[] param )
    {
	    // param needs at least two entries: the target speed, then the smoothing time.
	    m_fBossTilesTargetScrollSpeed = param[ 0 ];
	    m_fBossTilesScrollSmoothTime = param[ 1 ];
    }
    //-----------------------------------------------------------------
    void DisableScroll()
    {
	    // Only forward scrolling is stopped, easing to zero over one second.
	    if( m_fBossTilesScrollSpeed > 0.0f )
	    {
		    m_fBossTilesTargetScrollSpeed = 0.0f;
		    m_fBossTilesScrollSmoothTime  = 1.0f;
	    }
    }
    //-----------------------------------------------------------------
    void EvStartGame()
    {
        // Init runs once, on whichever start event arrives first.
        if( !m_bInitialized )
	    {
		    m_bInitialized = true;
		    Init();
	    }

    }
    //-----------------------------------------------------------------
    void EvGameCompleted()
    {
        DisableScroll();
    }
    //-----------------------------------------------------------------
    void EvGameOver()
    {
        DisableScroll();
    }
    //-----------------------------------------------------------------
    void EvQuitGame()
    {
        DisableScroll();
    }
    //-----------------------------------------------------------------
    public float GetEndlessStageLength()
    {
        // Z distance from the first level tile to the last boss tile in array order, measured at
        // call time. Recycling and scrolling change it.
        return _BossTiles[_BossTiles.Length-1].transform.position.z - _LevelTiles[0].transform.position.z;
    }

	private void ActivateTile( GameObject tile, bool bActive )
	{
		// _ForceDisableTiles overrides the request and always deactivates. With neither flag set
		// nothing changes, so activeSelf stays as it was and ShowTile tries again on its next
		// call.
		if( QualityManager._ForceDisableTiles )
		{
			tile.SetActive( false );
		}
		else if( QualityManager._TilesActivation )
		{
			tile.SetActive( bActive );
		}
	}
}
