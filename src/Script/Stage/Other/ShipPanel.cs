/*
 * Keeps a health panel trailing the player's ship, with a line back to the ship, and shows or
 * hides it through a fade dialog as static game events arrive. EvHealthChanged updates the percent
 * text, starts or stops the low-health blink and alarm, and schedules DelayHide, which hides the
 * panel only while health stays above the always-show threshold. Pause, game over and player
 * destruction hide the panel. Before the stage starts, the panel can show the collected-star count
 * instead, switching back to health data once hiding ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipPanel : MonoBehaviour {

	public DialogFadeInOut _FadeInOut;
	public TextMesh _TextHealthPercent;
	public GUILineRenderer _LineToShip;
	public Color _ColorHealthWarning;
	public Animation _AnimHealthWarning;
	public GameObject _HealthData = null;

	public Renderer _RendererTextHealth = null;
	public Renderer _RendererIconHealth = null;

	public GameObject _CoinsData = null;
	public TextMesh _CurrentNumCoins = null;

	public GameObject _SfxHealthLow;
	public AudioSource _SfxHealthLowLoop;

	public float _PositionLerp = 0.9f;
	/// <summary>
	/// At or below this percent the panel stays shown; above it the panel hides after _ActiveTime
	/// seconds.
	/// </summary>
	public float _MinHealthPercentToAlwaysShow = 50f;
	public float _MinHealthPercentToBlink = 25f;
	public float _ActiveTime = 2f;

	[HideInInspector]
	public Player _Player;

	//----------------------//
	private bool m_bPauseEnabled = false;
	private bool m_bHealthWarning = false;
	private float m_fHealthPercent = 100f;
	private Color m_vColorInitHealthText;
	private Transform m_COTransform;
	private Transform m_COTransformLineToShip;
	private Transform m_PlayerTransform;
	private Vector3 m_vInitLocalPos = Vector3.zero;
	private List<GUILineRenderer.GUILinePoint> m_LinePoints = new List<GUILineRenderer.GUILinePoint>();
	
	public bool Visible { 
		get {
			return _FadeInOut.Visible;
		} 
		set {
			if(value && !_FadeInOut.Visible) {
				// Snaps to the target when appearing so the panel doesn't slide in from wherever
				// it was last left.
				m_COTransform.position = _Player.Position + m_vInitLocalPos;
			}
			_FadeInOut.Visible = value;
		}
	}
	
	void Awake() {
		m_COTransform = transform;
		m_PlayerTransform = _Player.transform;
		m_vInitLocalPos = m_COTransform.localPosition;
		m_COTransformLineToShip = _LineToShip.transform;
		// The local position is captured as an offset from the player before unparenting, so
		// Update can place the panel in world space and lerp it behind the ship.
		m_COTransform.parent = null;
		m_vColorInitHealthText = _TextHealthPercent.color;
		// Two points make the line; the first stays at the origin, and Update rewrites the second
		// every frame.
		m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1f));
		m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1f));
		Player.EventHealthChanged += EvHealthChanged;
		Player.EventPlayerDestroyed += EvPlayerDestroyed;
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventQuitGame += EvQuitGame;
		DialogGamePanel.EventPauseFadeVisible += EvPauseFadeVisible;
		// Coin events matter only while the coin display is in use; OnDestroy removes them
		// unconditionally, which does nothing for handlers never added.
		if(_CoinsData && _CoinsData.activeSelf) {
			DialogEquipShip.EventStartStagePressed += EvBtnStartGamePressed;
			BtnBuyPowerUp.EventBoughtPowerUp += EvBoughtPowerUp;
		}
	}
	
	void OnDestroy() {
		Player.EventHealthChanged -= EvHealthChanged;
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventQuitGame -= EvQuitGame;
		DialogGamePanel.EventPauseFadeVisible -= EvPauseFadeVisible;
		DialogEquipShip.EventStartStagePressed -= EvBtnStartGamePressed;
		BtnBuyPowerUp.EventBoughtPowerUp -= EvBoughtPowerUp;
	}
	
	void Start() {
		if(_CoinsData && _CoinsData.activeSelf) {
			// Upgrades - check if any has been bought
			if(SaveGame.UpgradeLevelLaser >= 0 || SaveGame.UpgradeLevelEnergyShield >= 0 || SaveGame.UpgradeLevelMegaBomb >= 0) {
				ShowCurrentNumCoins();
			}
			else {
				HideCurrentNumCoins();
			}
		}
	}
	
	void Update() {
		// The lerp factor depends on frame time: _PositionLerp 0.9 at 60 fps closes 1.5% of the
		// gap per frame.
		m_COTransform.position = Vector3.Lerp(m_COTransform.position, _Player.Position + m_vInitLocalPos, _PositionLerp * Time.deltaTime);
		if(m_LinePoints.Count > 1) {
			Vector3 vDir = _Player.Position - m_COTransformLineToShip.position;
			vDir.y = 0f;
			m_LinePoints[1].pos = vDir;
			_LineToShip.SetPoints(m_LinePoints);
		}
		if(TSingleton<Stage>.singleton._BonusStage) {
			m_COTransform.rotation = GameCamera.singleton.Rotation;
		}
	}

	void EvHealthChanged(float fPercent, Player player) {
		if(_Player != player) {
			return;
		}
		if(!m_bPauseEnabled) {
			Visible = true;
		}
		m_fHealthPercent = fPercent * 100f;
		// Update text
		if(m_fHealthPercent <= 99f) {
			_TextHealthPercent.text = Mathf.CeilToInt(m_fHealthPercent).ToString() + "%";
		}
		else {
			_TextHealthPercent.text = Mathf.FloorToInt(m_fHealthPercent).ToString() + "%";
		}
		// Update warning
		if(m_fHealthPercent <= _MinHealthPercentToBlink) {
			if(m_fHealthPercent > 0f) {
				// The flag starts the warning once per drop below the threshold instead of on
				// every change.
				if(!m_bHealthWarning) {
					m_bHealthWarning = true;
					if(!_AnimHealthWarning.isPlaying) {
						_AnimHealthWarning.Play();
					}
					_TextHealthPercent.color = _ColorHealthWarning;
					TSingleton<SfxManager>.singleton.Play(_SfxHealthLow);
					_SfxHealthLowLoop.loop = true;
					if(!_SfxHealthLowLoop.isPlaying) {
						_SfxHealthLowLoop.Play();
					}
				}
			}
			else { // 0% health
				if(m_bHealthWarning) {
					m_bHealthWarning = false;
					_SfxHealthLowLoop.loop = false;
					_SfxHealthLowLoop.Stop();
					if(_AnimHealthWarning.isPlaying) {
						_AnimHealthWarning.Stop();
					}
					_RendererTextHealth.enabled = true;
					_RendererIconHealth.enabled = true;
				}
				// At zero the text stays in the warning color, but the blink and alarm stop.
				_TextHealthPercent.color = _ColorHealthWarning;
			}
		}
		else {
			if(m_bHealthWarning) {
				m_bHealthWarning = false;
				_SfxHealthLowLoop.loop = false;
				_SfxHealthLowLoop.Stop();
				if(_AnimHealthWarning.isPlaying) {
					_AnimHealthWarning.Stop();
				}
				_RendererTextHealth.enabled = true;
				_RendererIconHealth.enabled = true;
			}
			_TextHealthPercent.color = m_vColorInitHealthText;
		}
		// Hide after a while
		StopAllCoroutines();
		if(!m_bPauseEnabled && CanHide()) {
			StartCoroutine(DelayHide(_ActiveTime));
		}
	}
	
	void OnEnable() {
		_RendererTextHealth.enabled = true;
		_RendererIconHealth.enabled = true;
		if(m_bHealthWarning && !_AnimHealthWarning.isPlaying) {
			_AnimHealthWarning.Play();
		}
	}
	
	void EvGameOver() {
		Visible = false;
		// Zero health keeps EvPauseFadeVisible and DelayHide from showing the panel again.
		m_fHealthPercent = 0f;
		if(m_bHealthWarning) {
			_SfxHealthLowLoop.loop = false;
			_SfxHealthLowLoop.Stop();
		}
	}
	
	void EvGameCompleted() {
		if(m_bHealthWarning) {
			_SfxHealthLowLoop.loop = false;
			_SfxHealthLowLoop.Stop();
		}
	}
	
	void EvQuitGame() {
		if(m_bHealthWarning) {
			_SfxHealthLowLoop.loop = false;
			_SfxHealthLowLoop.Stop();
		}
	}
	
	void EvPlayerDestroyed(Player player) {
		if(_Player == player) {
			StopAllCoroutines();
			Visible = false;
			m_fHealthPercent = 0f;
		}
	}
	
	IEnumerator DelayHide(float fTime) {
		if(fTime > 0f) {
			yield return new WaitForSeconds(fTime);
		}
		// Rechecked after the wait because health may have dropped below the always-show threshold
		// meanwhile.
		if(m_fHealthPercent > _MinHealthPercentToAlwaysShow) {
			Visible = false;
		}
	}
	
	bool CanHide() {
		return(m_fHealthPercent > _MinHealthPercentToAlwaysShow);
	}
	
	void EvPauseFadeVisible(bool bVisible) {
		m_bPauseEnabled = bVisible;
		if(m_fHealthPercent > 0f) {
			if(bVisible) {
				StopAllCoroutines();
				Visible = false;
			}
			else {
				// On unpause the panel returns only when health is low enough to stay shown.
				if(!CanHide()) {
					StopAllCoroutines();
					Visible = true;
				}
			}
		}
	}

	public void ShowCurrentNumCoins() {
		_HealthData.SetActive(false);
		if(_CoinsData) {
			_CoinsData.SetActive(true);
			_CurrentNumCoins.text = SaveGame.CurrentNumCollectedStars.ToString();
		}
		Visible = true;
	}
	
	public void HideCurrentNumCoins() {
		// Removing before adding keeps a single subscription however often this runs; the handler
		// stays attached afterwards, so later hides also switch back to health data.
		_FadeInOut._EvEndHiding -= EvEndHidingCurrentNumCoins;
		_FadeInOut._EvEndHiding += EvEndHidingCurrentNumCoins;
		Visible = false;
	}
	
	void EvEndHidingCurrentNumCoins() {
		_HealthData.SetActive(true);
		if(_CoinsData) {
			_CoinsData.SetActive(false);
		}
	}
	
	void EvBtnStartGamePressed() {
		DialogEquipShip.EventStartStagePressed -= EvBtnStartGamePressed;
		BtnBuyPowerUp.EventBoughtPowerUp -= EvBoughtPowerUp;
		HideCurrentNumCoins();
	}
	
	void EvBoughtPowerUp(string strPowerUpBtnName) {
		if(_CoinsData) {
			_CurrentNumCoins.text = SaveGame.CurrentNumCollectedStars.ToString();
		}
	}
}
