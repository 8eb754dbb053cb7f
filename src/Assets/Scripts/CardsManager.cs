/*
 * Tracks how many of each collectible card the player owns, saves the counts as secure
 * PlayerPrefsWrapper ints, and turns those counts into gameplay values through the properties
 * below. EvBtnStartGamePressed starts each run by rebuilding the set of cards that can drop.
 * CreateRandomCard then picks at most one card for the run, picking up a BonusCard flies an icon
 * to the screen corner, and Stage.EventGameCompleted starts ShowCollectedCard, which raises and
 * saves the count and presents the card. Drops stay off until the stored Stage1Status equals 3 or
 * stage 1 of the normal stage type is completed. Static events let other code react to each of
 * these steps and to counts loaded from the cloud.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CardsManager : TSingleton<CardsManager>
{
	public   const					int									NUM_CARDS					= 24;


	/// <summary>
	/// These three events mark the stages of one collection's animation; the last two fire from
	/// ShowCollectedCard and the tween it starts.
	/// </summary>
	public	 static event	System.Action				EventMovingCardIconCompleted;
	public	 static event	System.Action				EventStartShowingCollectedCard;
	public	 static event	System.Action				EventShowingCollectedCardCompleted;
	/// <summary>
	/// EventNewCardFromCloud fires after EvCardFromCloud reloads a count from storage;
	/// EventCollectedCard fires only when IncNumCollectedCard actually raises a count.
	/// </summary>
	public	 static event	System.Action<CardData>	EventNewCardFromCloud;
	public	 static event	System.Action<CardData>	EventCollectedCard;


	/// <summary>
	/// In seconds: the wait after EventStartShowingCollectedCard before the card is built, then how
	/// long the icon flies and how long the shown card takes to reach the screen centre.
	/// </summary>
	public				float						_DelayShowingCard				= 0.5f;
	public				float						_TimeMovingCard					= 1.0f;
	public				float						_TimeShowingCard				= 1.0f;

	public				GameObject				_PrefabMovingCollectedCard;
	public				GameObject				_PrefabShowingCollectedCard;
	public				GameObject				_PrefabSfxCollecedCard;
	/// <summary>
	/// _IconOffset is added to the GUI-camera world point of the screen's top-left corner to get
	/// the icon's destination, and its z is also added to the icon's start point; _CompletedOffset
	/// is added to the screen-centre point where the shown card ends.
	/// </summary>
	public				Vector3					_IconOffset;
	public				Vector3					_CompletedOffset;
	public				TCard[]					_AllCards;
	/// <summary>
	/// Indexed by a card's _IconID minus one, so _IconID must lie between 1 and the array length;
	/// _IconID 1 uses element 0.
	/// </summary>
	public				Sprite[]				_CardIconss;

	// Lucky E Shield
	public				float						_LuckyEShieldActiveTime		= 3;

	// Gold
	public				Color						_GoldTextColor;
	public				Color						_GoldIconColor;


	public			bool						IsCardCollected				{ get { return m_bCollectedCard; } }
	public			bool						WasCardCreated				{ get { return m_bCardCreated; } }
	/// <summary>
	/// Reads the saved CCard24 count straight from secure prefs instead of the in-memory
	/// dictionary.
	/// </summary>
	public			bool						LastCardCollected				{ get { return PlayerPrefsWrapper.GetIntSecure("CCard24", 0) > 0 ? true : false; } }
	/// <summary>
	/// Returns true as soon as one card has a count above zero, and false when no card data is
	/// loaded.
	/// </summary>
	public			bool						HasCollectedAnyCard
	{
		get
		{
			Dictionary<string, CardData>.Enumerator	coEnumerator	= m_vAllCardsData.GetEnumerator();
			while(coEnumerator.MoveNext())
			{
				if(coEnumerator.Current.Value._NumCollected > 0)
				{
					return(true);
				}
			}
			return(false);
		}
	}


	// Card Modificators
	public			float						ExtraLuckModificator	{ get { return(m_vAllCardsData["CCard1"].Modificator); } }
	/// <summary>
	/// Each property in this block looks up a fixed card ID, so an ID missing from _AllCards makes
	/// the dictionary throw KeyNotFoundException; the "1 -" forms shrink a base value and the "1 +"
	/// forms grow it.
	/// </summary>
	public			bool						HasLeftWingman			{ get { return(m_vAllCardsData["CCard2"]._NumCollected > 0 ? true : false); } }
	public			bool						HasRightWingman			{ get { return(m_vAllCardsData["CCard3"]._NumCollected > 0 ? true : false); } }
	/// <summary>
	/// Example: 2 copies of CCard4 with a card value of 0.1 give Modificator 0.2, so this returns
	/// 0.8.
	/// </summary>
	public			float						MissileFrequencyModificator	{ get { return(1.0f - m_vAllCardsData["CCard4"].Modificator); } }
	public			float						ShipRescueSpeedModificator		{ get { return(1.0f - m_vAllCardsData["CCard5"].Modificator); } }
	public			bool						HasLuckyEnergyShield		{ get { return(m_vAllCardsData["CCard6"]._NumCollected > 0 ? true : false); } }
	public			float						LuckyEnergyShieldModificator	{ get { return(m_vAllCardsData["CCard6"].Modificator); } }
	public			bool						HasCoopModeGhostEnabled		{ get { return(m_vAllCardsData["CCard7"]._NumCollected > 0 ? true : false); } }
	/// <summary>
	/// Adds the counts of two separate cards.
	/// </summary>
	public			int						NumExtraFirerates			{ get { return(m_vAllCardsData["CCard10"]._NumCollected + m_vAllCardsData["CCard11"]._NumCollected); } }
	public			bool						HasStarDoubler			{ get { return(m_vAllCardsData["CCard12"]._NumCollected > 0 ? true : false); } }
	public			float						MissileForceModificator		{ get { return(1.0f +  m_vAllCardsData["CCard13"].Modificator); } }
	public			float						LaserForceModificator		{ get { return(1.0f +  m_vAllCardsData["CCard14"].Modificator); } }
	public			float						MegabombForceModificator	{ get { return(1.0f +  m_vAllCardsData["CCard15"].Modificator); } }
	public			float						EnergyShieldTimeModificator	{ get { return(1.0f +  m_vAllCardsData["CCard16"].Modificator); } }
	public			float						ShipRescueRangeModificator	{ get { return(1.0f +  m_vAllCardsData["CCard17"].Modificator); } }
	public			float						ShopPriceModificator		{ get { return(1.0f -  m_vAllCardsData["CCard18"].Modificator); } }
	public			bool						HasHealthRegen				{ get { return(m_vAllCardsData["CCard19"]._NumCollected > 0 ? true : false); } }
	public			float						HealthRegenSpeed			{ get { return(m_vAllCardsData["CCard19"].Modificator); } }
	public			int						NumExtraEnergyShields		{ get { return(m_vAllCardsData["CCard20"]._NumCollected); } }
	public			int						NumExtraLasers				{ get { return(m_vAllCardsData["CCard21"]._NumCollected); } }
	public			int						NumExtraMegaBombs			{ get { return(m_vAllCardsData["CCard22"]._NumCollected); } }
	public			float						ShipSpeedModificator		{ get { return(1.0f +  m_vAllCardsData["CCard23"].Modificator); } }
	public			bool						HasShipExtraTexture		{ get { return(m_vAllCardsData["CCard24"]._NumCollected > 0 ? true : false); } }



	/// <summary>
	/// Pairs a card definition with the player's current count; m_vAllCardsData holds one of these
	/// per card ID.
	/// </summary>
	public class CardData
	{
		public	CardData(int nNumCollected, TCard coCard)				{ _NumCollected = nNumCollected; _Card = coCard; }
		public TCard				_Card;
		public int					_NumCollected;
		/// <summary>
		/// Grows linearly with the count: 3 copies of a card whose GetValue is 0.05 give 0.15, and
		/// zero copies give 0.
		/// </summary>
		public float				Modificator					{ get { return(_NumCollected * _Card.GetValue()); } }
	}

	/// <summary>
	/// Every card, keyed by _CardID; filled once in Awake and never shrunk.
	/// </summary>
	private Dictionary<string, CardData>	m_vAllCardsData				= new Dictionary<string, CardData>();
	/// <summary>
	/// Cards that can drop in the current run; rebuilt at each run start and reduced when a card
	/// reaches its maximum.
	/// </summary>
	private Dictionary<string, TCard>		m_vCardsAvailable				= new Dictionary<string, TCard>();
	/// <summary>
	/// Cards already at their maximum when the run starts; only its count is used, to decide
	/// whether CCard24 can drop.
	/// </summary>
	private Dictionary<string, TCard>		m_vCardsAllCollected				= new Dictionary<string, TCard>();
	/// <summary>
	/// Gates CreateRandomCard; set from saved progress at run start or by EvStageCompleted.
	/// </summary>
	private bool							m_bActive						= false;
	/// <summary>
	/// Holds first the flying icon and later the shown card, so creating either one destroys the
	/// object held before.
	/// </summary>
	private GameObject					m_GOCollectedCard				= null;
	/// <summary>
	/// The card picked for this run, null when the roll found none; cleared at run start together
	/// with the two flags below.
	/// </summary>
	private TCard							m_COCreatedCard					= null;
	private bool							m_bCardCreated					= false;
	private bool							m_bCollectedCard				= false;
	/// <summary>
	/// The tween currently driving m_GOCollectedCard; it is removed before a new one starts, so
	/// only one tween moves the object.
	/// </summary>
	private GoTween						m_COCardTween					= null;



	protected override void Awake()
	{
		base.Awake();

		// New Singleton Instance pending...
		if(TSingleton<CardsManager>.singleton == this)
		{
			// Loads each saved count, defaulting to 0; a repeated _CardID makes Dictionary.Add
			// throw ArgumentException.
			for(int i = 0; i < _AllCards.Length; ++i)
			{
				m_vAllCardsData.Add(_AllCards[i]._CardID, new CardData(PlayerPrefsWrapper.GetIntSecure(_AllCards[i]._CardID, 0), _AllCards[i]));
			}

			// Both start buttons reset the run through the same handler.
			BonusCard.EventCardCollected					+= EvCardCollected;
			Stage.EventGameCompleted						+= EvGameCompleted;
			DialogSelectDifficultyConsole.EventBtnStartStagePressed	+= EvBtnStartGamePressed;
			DialogSelectStageConsole.EventBtnStartTournamentPressed	+= EvBtnStartGamePressed;

			IDCloudManager.EventCardFromCloud				+= EvCardFromCloud;
		}
	}

	protected override void OnDestroy()
	{
		// Also removes EvStageCompleted, which EvBtnStartGamePressed may have added; removing a
		// handler that was never added has no effect on a C# event.
		if(TSingleton<CardsManager>.singleton == this)
		{
			BonusCard.EventCardCollected					-= EvCardCollected;
			Stage.EventGameCompleted						-= EvGameCompleted;
			DialogSelectDifficultyConsole.EventBtnStartStagePressed	-= EvBtnStartGamePressed;
			DialogSelectStageConsole.EventBtnStartTournamentPressed	-= EvBtnStartGamePressed;
			Stage.EventGameCompleted						-= EvStageCompleted;

			IDCloudManager.EventCardFromCloud				-= EvCardFromCloud;
		}

		base.OnDestroy();
	}


	/// <summary>
	/// Returns 0 both for an unknown ID and for a card not yet collected.
	/// </summary>
	public int GetNumCollectedCards(string strCardID)
	{
		if(m_vAllCardsData.ContainsKey(strCardID))
		{
			return(m_vAllCardsData[strCardID]._NumCollected);
		}
		return(0);
	}

	/// <summary>
	/// Builds the key from the number, so 5 gives "CCard5", and returns null when no such card
	/// exists.
	/// </summary>
	public CardData GetCollectedCards(int ID)
	{
		string		strID	= "CCard" + ID.ToString();

		if(m_vAllCardsData.ContainsKey(strID))
		{
			return(m_vAllCardsData[strID]);
		}
		return(null);
	}

	/// <summary>
	/// Makes a single random roll in [0,1], keeps every available card whose luck-boosted
	/// probability is at least that roll, and picks one of those uniformly; returns null when none
	/// qualify or the pool is empty.
	/// </summary>
	public TCard GetRandomCard(EGameDifficulty eDifficulty)
	{
		if(m_vCardsAvailable.Count > 0)
		{
			float						fRandom		= UnityEngine.Random.value;
			List<TCard>					vCards			= new List<TCard>();
			Dictionary<string, TCard>.Enumerator	coEnumerator	= m_vCardsAvailable.GetEnumerator();

			while(coEnumerator.MoveNext())
			{
				float					fProb			= coEnumerator.Current.Value.GetProbability(eDifficulty);
				// Example: a probability of 0.3 with an ExtraLuckModificator of 0.5 becomes 0.45,
				// so the card qualifies for any roll up to 0.45.
				float					fProbMod		= fProb + fProb * ExtraLuckModificator;
				if(fProbMod >= fRandom)
				{
					vCards.Add(coEnumerator.Current.Value);
				}
			}

			if(vCards.Count > 0)
			{
				// Setting the flag here also blocks a later CreateRandomCard in the same run when
				// this method is called directly.
				m_bCardCreated	= true;
				return(vCards[UnityEngine.Random.Range(0, vCards.Count)]);
			}
		}
		return(null);
	}


	/// <summary>
	/// Allows one attempt per run: the flag is set before rolling, so a roll that finds no card
	/// still uses up the attempt until EvBtnStartGamePressed clears it; returns whether a card was
	/// picked.
	/// </summary>
	public bool CreateRandomCard(EGameDifficulty eDifficulty)
	{
		if(m_bCardCreated == false && m_bActive == true)
		{
			m_bCardCreated	= true;
			m_COCreatedCard	= GetRandomCard(eDifficulty);
			return(m_COCreatedCard != null);
		}
		return(false);
	}


	void IncNumCollectedCard(string strCardId)
	{
		if(!string.IsNullOrEmpty(strCardId) && m_vAllCardsData.ContainsKey(strCardId))
		{
			// Counts are capped at the card's _MaxNumber: with a maximum of 3 and 3 owned, nothing
			// is saved and no event fires.
			if(m_vAllCardsData[strCardId]._NumCollected + 1 <= m_vAllCardsData[strCardId]._Card._MaxNumber)
			{
				m_vAllCardsData[strCardId]._NumCollected++;
				PlayerPrefsWrapper.SetIntSecure(strCardId, m_vAllCardsData[strCardId]._NumCollected);

				if(EventCollectedCard != null)
				{
					EventCollectedCard(m_vAllCardsData[strCardId]);
				}
			}
		}
	}

	/// <summary>
	/// Runs when a bonus card is picked up: plays the sound, then flies an icon from the pickup's
	/// screen position to the corner target in GUI-camera space.
	/// </summary>
	void EvCardCollected(BonusCard coCard)
	{
		TSingleton<SfxManager>.singleton.Play(_PrefabSfxCollecedCard);

		// Calc Gui Position
		Vector3	vScreenPos	= Camera.main.WorldToScreenPoint(coCard.Position);
		// Projects to the screen with the main camera, then back into the world with the GUI
		// camera, so the icon starts over the pickup.
		Vector3	vGuiPos		= TSingleton<GUICamera>.singleton._GUICamera.ScreenToWorldPoint(vScreenPos) + new Vector3(0.0f, 0.0f, _IconOffset.z);
		Vector3	vDestGuiPos	= TSingleton<GUICamera>.singleton._GUICamera.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, 0.0f)) + _IconOffset;

		// Drops any earlier tween and icon so that repeated pickups leave only one icon.
		if(m_COCardTween != null)
		{
			Go.removeTween(m_COCardTween);
		}

		// Remvove Old Card
		if(m_GOCollectedCard)
		{
			Destroy(m_GOCollectedCard);
		}

		// The icon appears only when a card was picked, but the collected flag is set either way;
		// EvGameCompleted needs both.
		if(m_COCreatedCard != null)
		{
			m_GOCollectedCard	= Instantiate(_PrefabMovingCollectedCard, vGuiPos, Quaternion.identity) as GameObject;
			m_COCardTween		= Go.to(m_GOCollectedCard.transform, _TimeMovingCard, new GoTweenConfig().position(vDestGuiPos).setEaseType(GoEaseType.CubicInOut).onComplete(EvIconMovingCardCompleted));
		}

		m_bCollectedCard	= true;
	}

	void EvIconMovingCardCompleted(AbstractGoTween coTween)
	{
		if(EventMovingCardIconCompleted != null)
		{
			EventMovingCardIconCompleted();
		}
	}

	void EvGameCompleted()
	{
		// Starts the presentation only when a card was both picked and collected in this run.
		if(m_bCollectedCard && m_COCreatedCard != null)
		{
			StartCoroutine(ShowCollectedCard(_DelayShowingCard));
		}
	}

	/// <summary>
	/// Announces the presentation and waits fDelay. It then replaces the icon with the shown-card
	/// prefab at the icon's screen position, tweens that prefab to the screen centre, saves the new
	/// count and dresses the card.
	/// </summary>
	IEnumerator ShowCollectedCard(float fDelay)
	{
		yield return null;	// Wait a frame for the Iam to be destroyed

		if(EventStartShowingCollectedCard != null)
		{
			EventStartShowingCollectedCard();
		}

		yield return new WaitForSeconds(fDelay);

		if(m_COCardTween != null)
		{
			Go.removeTween(m_COCardTween);
		}

		// Calc Local GUI Position
		Vector3	vGuiPos;
		// vGuiPos ends up as a screen position in both branches, so it can be projected through
		// the prefab's own camera.
		if(m_GOCollectedCard)
		{
			// Get CURRENT Position of the Moving Icon Card (if it exists)
			vGuiPos	= TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(m_GOCollectedCard.transform.position);
			Destroy(m_GOCollectedCard);
		}
		else
		{
			// Get Expected Position of the Moving Icon Card (if it DOENST exist)
			vGuiPos	= TSingleton<GUICamera>.singleton._GUICamera.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, 0.0f)) + _IconOffset;
			vGuiPos	= TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(vGuiPos);
		}

		// Create Showing Card
		m_GOCollectedCard	= Instantiate(_PrefabShowingCollectedCard) as GameObject;
		CollectedCardIntro	coIntro	= m_GOCollectedCard.GetComponent<CollectedCardIntro>();
		// Places the card halfway between the intro camera's clip planes: near 1 and far 101 give
		// depth 51, and the centre target below reuses this depth.
		vGuiPos.z			= coIntro._Camera.nearClipPlane + ((coIntro._Camera.farClipPlane - coIntro._Camera.nearClipPlane) / 2.0f);
		coIntro._MovingObject.position = coIntro._Camera.ScreenToWorldPoint(vGuiPos);

		// Tween to Destination Position
		Vector3					vDestGuiPos	= coIntro._Camera.ScreenToWorldPoint(new Vector3(Screen.width / 2.0f,Screen.height / 2.0f, vGuiPos.z)) + _CompletedOffset;
		m_COCardTween			= Go.to(coIntro._MovingObject, _TimeShowingCard, new GoTweenConfig().position(vDestGuiPos).setEaseType(GoEaseType.CubicInOut).onComplete(EvMovingCardToShowCompleted));

		// The count is raised and saved even when the card is no longer in m_vCardsAvailable and
		// the dressing below is skipped.
		IncNumCollectedCard(m_COCreatedCard._CardID);

		if(m_vCardsAvailable.ContainsKey(m_COCreatedCard._CardID))
		{
			CollectedCardRotator	coCard	= m_GOCollectedCard.GetComponentInChildren<CollectedCardRotator>();
			coCard._Card.renderer.material.SetTexture("_MainTex", m_COCreatedCard.LoadTexture());
			// Shows a half-width window of the card texture; each unit of _TextureOffset shifts
			// the window by half the texture width.
			coCard._Card.renderer.material.SetTextureScale("_MainTex", new Vector2(0.5f, 0.835f));
			coCard._Card.renderer.material.SetTextureOffset("_MainTex", new Vector2(0.5f * m_COCreatedCard._TextureOffset, 0.165f));
			// Formats with two digits, so 7 shows as 07.
			coCard._Number.text										= m_COCreatedCard._CardNumber.ToString("00");
			coCard._Label.GetComponent<LocalizationTextMesh>()._TextID	= m_COCreatedCard._DescriptionID;
			coCard._Label.text											= TSingleton<LocalizationManager>.singleton.GetText(m_COCreatedCard._DescriptionID);

			Sprite	coSprite = _CardIconss[m_COCreatedCard._IconID - 1];
	  
			coCard._Icon.renderer.material.	SetTexture("_MainTex", coSprite.texture);
			// Maps the sprite's atlas rectangle to UVs: a 64x64 rect at (128,0) in a 256x256
			// texture gives offset (0.5,0) and scale (0.25,0.25).
			coCard._Icon.renderer.material.	SetTextureOffset("_MainTex", new Vector2(coSprite.textureRect.xMin / coSprite.texture.width, coSprite.textureRect.yMin / coSprite.texture.height));
			coCard._Icon.renderer.material.	SetTextureScale("_MainTex", new Vector2(coSprite.textureRect.width / coSprite.texture.width, coSprite.textureRect.height / coSprite.texture.height));

			// Golden Card?
			if(m_COCreatedCard._Gold == true)
			{
				coCard._Rewers.renderer.material.	SetTextureOffset("_MainTex", new Vector2(0.5f, 0.167f));
				coCard._Frame.renderer.material.		SetTexture("_MainTex", coCard._GoldFrameTexture);
				coCard._Label.color												= _GoldTextColor;
				coCard._Number.color											= _GoldTextColor;
				coCard._Icon.renderer.material.		SetColor("_TintColor", _GoldIconColor);
				coCard._Icon.renderer.material.		SetColor("_Color", _GoldTextColor);
			}
 
			// The renderer for the label needs to be on the same render pass as the label sits on so it can write to the stencil buffer.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			coCard._Label.renderer.material.shader = coCard._TextShaderHack;
			coCard._Number.renderer.material.shader = coCard._TextShaderHack;

			// Once the card reaches its maximum it leaves the drop pool for the rest of the run.
			if(m_vCardsAvailable[m_COCreatedCard._CardID].IsMaxNumber)
			{
				m_vCardsAvailable.Remove(m_COCreatedCard._CardID);
			}
		}

		// Called on the picked card last, whether or not the dressing ran.
		m_COCreatedCard.EvCollectedCard();
	}

	void EvMovingCardToShowCompleted(AbstractGoTween coTween)
	{
		if(EventShowingCollectedCardCompleted != null)
		{
			EventShowingCollectedCardCompleted();
		}
	}

	/// <summary>
	/// Starts a run by clearing the earlier pick and object references without destroying the old
	/// object, then sorting each card into the drop pool or the maxed set; a card that is neither
	/// available at the selected stage nor maxed goes into neither.
	/// </summary>
	void EvBtnStartGamePressed()
	{
		m_bCardCreated = false;
		m_bCollectedCard = false;

		m_COCardTween = null;
		m_GOCollectedCard = null;
		m_COCreatedCard = null;

		m_vCardsAvailable.Clear();
		m_vCardsAllCollected.Clear();

		for(int i = 0; i < _AllCards.Length; ++i)
		{
			if(_AllCards[i].IsAvailableAtStage(GameSettings.SelectedStageType, GameSettings.SelectedDifficulty, GameSettings.SelectedStage) && !_AllCards[i].IsMaxNumber)
			{
				m_vCardsAvailable.Add(_AllCards[i]._CardID, _AllCards[i]);
			}
			else if(_AllCards[i].IsMaxNumber)
			{
				m_vCardsAllCollected.Add(_AllCards[i]._CardID, _AllCards[i]);
			}
		}
		// CCard24 can drop only when every other card is maxed: with 24 cards, 23 must be in
		// m_vCardsAllCollected.
		if(m_vCardsAvailable.ContainsKey("CCard24") && m_vCardsAllCollected.Count < _AllCards.Length - 1)
		{
			m_vCardsAvailable.Remove("CCard24");
		}

		// Drops are on only when the saved Stage1Status is 3; otherwise EvStageCompleted is
		// hooked, and removing it first keeps repeated run starts from adding it twice.
		m_bActive = (PlayerPrefsWrapper.GetInt("Stage1Status", 1) == 3);
		if(m_bActive == false)
		{
			Stage.EventGameCompleted	-= EvStageCompleted;
			Stage.EventGameCompleted	+= EvStageCompleted;
		}
	}

	/// <summary>
	/// Zeroes the in-memory counts and turns drops off; the counts saved in prefs are left
	/// untouched.
	/// </summary>
	public void Reset()
	{
		for(int i = 0; i < _AllCards.Length; ++i)
		{
			m_vAllCardsData[_AllCards[i]._CardID]._NumCollected = 0;
		}

		m_bActive = false;
	}

	/// <summary>
	/// Stops the animator and particle emission before toggling visibility, for both show and hide,
	/// so they stay stopped when the card is shown again.
	/// </summary>
	public void ShowCard(bool bShow)
	{
		if(m_GOCollectedCard)
		{
			Animator	coAnimator	= m_GOCollectedCard.GetComponentInChildren<Animator>();
			if(coAnimator)
			{
				coAnimator.enabled	= false;
			}
			
			ParticleSystem[]	vPSs	= m_GOCollectedCard.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem coPS in vPSs)
			{
				coPS.enableEmission	= false;
			}
			m_GOCollectedCard.SetActive(bShow);
		}
	}

	void EvStageCompleted()
	{
		// Turns drops on after stage 1 of the normal type is completed, and unhooks itself so this
		// happens only once.
		if(GameSettings.SelectedStage == 1 && GameSettings.SelectedStageType == GameSettings.EStageType.NORMAL)
		{
			Stage.EventGameCompleted	-= EvStageCompleted;
			m_bActive = true;
		}
	}


	void EvCardFromCloud(string strKey)
	{
		// Ignores empty or unknown keys; otherwise the saved value replaces the in-memory count,
		// even when it is lower.
		if(string.IsNullOrEmpty(strKey) == false && m_vAllCardsData.ContainsKey(strKey))
		{
			m_vAllCardsData[strKey]._NumCollected = PlayerPrefsWrapper.GetIntSecure(strKey, 0);

			if(EventNewCardFromCloud != null)
			{
				EventNewCardFromCloud(m_vAllCardsData[strKey]);
			}
		}
	}
}
