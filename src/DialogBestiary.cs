/*
 * Shows a card collection in two views: a grid of all 22 cards, and a horizontal strip of only the
 * collected ones that slides so the selected card sits at a fixed spot. Init builds one CardSlot
 * per entry of _CardsOrder, with a grid position and a strip position, and a select button only
 * for collected cards. The static card-selected event, the gamepad Enter button and ESC drive the
 * switches between views. A switch darkens the screen, waits on a short tween, then reparents
 * every card under the target pivot and animates that pivot in. Flip state lives both per slot and
 * in m_bFlipAll for the flip-all action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogBestiary : TDialog
{
    /// <summary>
    /// Number of cards laid out; Init reads _CardsOrder[0] to [21], so that array needs at least
    /// this many entries.
    /// </summary>
    private const int TOTAL_NUM_CARDS = 22;
    /// <summary>
    /// GRID_COLUMNS times GRID_ROWS gives 24 cells, two more than the card count, and Init leaves
    /// two of them empty.
    /// </summary>
    private const int GRID_COLUMNS = 8;
    private const int GRID_ROWS = 3;
    public TButtonsMover _ButtonsMover;
    public GameObject _CardsGridPivot;
    public GameObject _CardsCollectedPivot;
    public GameObject _CardsCollectedMask;
    public Vector2 _GridCardsOffset;
    public float _CollectedCardsOffset;

    public GameObject _ButtonCardPrefab;
    public GameObject _CardPrefab;
    public BtnSelectCardAll _BtnSelectAllCards;

    public Renderer _FaderPlane;
    public Renderer _VignetteMask;


    /// <summary>
    /// Card type for each bestiary number: entry n-1 is the type shown as number n. The slot key
    /// becomes "CCard" plus that type, so the types must be distinct or Dictionary.Add throws on
    /// the repeated key.
    /// </summary>
    public int[] _CardsOrder;




    /// <summary>
    /// Card centred in the collected strip; null in grid view, where Enter runs flip-all instead.
    /// </summary>
    private CardSlot m_SelectedCard;

    /// <summary>
    /// Keyed by GameObject name; holds the flip-all button plus one button per collected card, and
    /// Start registers all of them with _ButtonsMover.
    /// </summary>
    private Dictionary<string, BtnSelectCard> m_vAllButtons = new Dictionary<string, BtnSelectCard>();

    /// <summary>
    /// Every card, collected or not, keyed by "CCard" plus its type.
    /// </summary>
    private Dictionary<string, CardSlot> m_vCardSlots = new Dictionary<string, CardSlot>();

    /// <summary>
    /// Start points for the slide-in animations, computed once in Init from the resting pivot
    /// positions.
    /// </summary>
    private Vector3 m_vGridOffscreenPosition;
    private Vector3 m_vCollectedOffscreenPosition;

    /// <summary>
    /// Resting world positions the pivots return to; the collected one already includes Init's
    /// 2-unit shift on x.
    /// </summary>
    private Vector3 m_vCardsCollectedPivotPosition;
    private Vector3 m_vCardsGridPivotPosition;

    private bool m_bGridVisible = false;
    /// <summary>
    /// Shared flip state that FlipAllCards toggles and EvShowCardsGrid applies to collected cards;
    /// InitLabels resets it to false.
    /// </summary>
    private bool m_bFlipAll = false;
    /// <summary>
    /// Gate for flip-all: cleared while a flip-all animation runs or when a card is selected, set
    /// again when that animation ends or the grid is rebuilt.
    /// </summary>
    private bool n_bFlipAllEnabled;

    BtnSelectCard m_btnAllCards;

    private Color m_VignetteColor;
    private Transform m_coTransformCamera3D;




    /// <summary>
    /// Per-card state: one precomputed local position under each pivot, the widget and its
    /// BestiaryCard, and a button only when the card was collected at Init.
    /// </summary>
    public class CardSlot
    {
        public Vector3 _CollectedPosition;
        public Vector3 _GridPosition;
        public BtnSelectCard _Button;
        public Transform _Transform;
        public GameObject _GameObject;
        public CardsManager.CardData _CardData;
        public BestiaryCard _BestiaryCard;
        public bool _Collected = false;
        public bool _Flipped = false;
    }

    /// <summary>
    /// Showing the dialog starts InitLabels every time, which clears all flips and opens the grid;
    /// hiding adds nothing to the base behaviour.
    /// </summary>
    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
            if (value)
            {
                StartCoroutine(InitLabels());
            }
        }
    }

    /// <summary>
    /// Only one side is active at a time: either the grid pivot, or the collected pivot together
    /// with its mask.
    /// </summary>
    private bool IsGridVisible
    {
        get
        {
            return m_bGridVisible;
        }
        set
        {
            m_bGridVisible = value;
            _CardsGridPivot.SetActive(m_bGridVisible);
            _CardsCollectedPivot.SetActive(!m_bGridVisible);
            _CardsCollectedMask.SetActive(!m_bGridVisible);
        }
    }

    /// <summary>
    /// Builds all card slots and buttons once; every other method iterates m_vCardSlots, so this
    /// must run before any view switch.
    /// </summary>
    private void Init()
    {
        m_btnAllCards = (BtnSelectCard)GetDialogComponent("Btn_Card_All");
        m_vAllButtons.Add("Btn_Card_All", m_btnAllCards);

        Vector3 vLocalPos = _CardsGridPivot.transform.localPosition;
        // Pushes the grid back on z for narrower screens: the factor is 0 at 16:9 (1.778) and 1 at
        // 5:4 (1.25), clamped outside that range. Example: at 4:3 (1.333) the factor is about
        // 0.84, so z moves 84% of the way toward 100.
        float fTest = Mathf.Clamp01(Mathf.InverseLerp(1.777777778f, 1.25f, ScreenManager.Aspect));
        vLocalPos.z = Mathf.Lerp(vLocalPos.z, 100.0f, fTest);
        _CardsGridPivot.transform.localPosition = vLocalPos;
            


        // Captured after the z adjustment, so every later return to rest keeps it.
        m_vCardsGridPivotPosition = _CardsGridPivot.transform.position;

        Vector3 vTemp = _CardsCollectedPivot.transform.position;
        vTemp.x += 2.0f;
        m_vCardsCollectedPivotPosition = _CardsCollectedPivot.transform.position = vTemp;


        // Buttons are spaced 60 units apart on local x, starting at 60, in the order the collected
        // cards are met.
        Vector3 vOffsetButtonCards = new Vector3(60.0f, 0.0f, 0.0f);
        Vector3 vPosButton = vOffsetButtonCards;
        m_VignetteColor = _VignetteMask.material.color;

        // Half the grid's extent, subtracted from each cell so the 8 by 3 grid is centred on its
        // pivot: cell at column 0, row 0 lands at (-3.5 times x offset, +1 times y offset).
        Vector3 vHalfOffset = new Vector3((GRID_COLUMNS - 1) * _GridCardsOffset.x, -((GRID_ROWS - 1) * _GridCardsOffset.y), 0.0f) * 0.5f;
        List<TDialogComponent> vAllComponents = new List<TDialogComponent>(_Components);

        int nPosCollected = 0;

        // Offscreen starts: the strip sits four card spacings along its own +x, the grid five
        // column spacings along its own -x.
        m_vCollectedOffscreenPosition = _CardsCollectedPivot.transform.position + _CardsCollectedPivot.transform.rotation * new Vector3(4.0f * _CollectedCardsOffset, 0.0f, 0.0f);
        m_vGridOffscreenPosition = _CardsGridPivot.transform.position + _CardsGridPivot.transform.rotation * new Vector3(-5.0f * _GridCardsOffset.x, 0.0f, 0.0f);

        // Starts fully black with no vignette; EvShowCardsGrid later fades the black away.
        _FaderPlane.material.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        _VignetteMask.material.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        m_coTransformCamera3D = TSingleton<DialogManager>.singleton._Camera3D.transform;

        int i = 0;
        for (int nNumCard = 1; nNumCard <= TOTAL_NUM_CARDS; nNumCard++)
        {
            int nCardType = _CardsOrder[nNumCard - 1];
            string strCardName = "CCard" + nCardType;
            CardsManager.CardData coCardData = TSingleton<CardsManager>.singleton.GetCollectedCards(nCardType);

            CardSlot card_slot = new CardSlot();
            card_slot._CardData = coCardData;

            // i is the 1-based grid cell, and jumping over 8 and 17 leaves row 0 column 7 and row
            // 2 column 0 empty. Example: card 8 moves from cell 8 to 9 (row 1, column 0), card 16
            // from 17 to 18 (row 2, column 1), and card 22 ends in cell 24, the last one.
            i++;
            if (i == 8)
            {
                i += 1;
            }
            if (i == 17)
            {
                i += 1;
            }


            int nColumn = (i - 1) % GRID_COLUMNS;
            int nRow = (i - 1) / GRID_COLUMNS;

            Vector3 vPosition = new Vector3(nColumn * _GridCardsOffset.x, -nRow * _GridCardsOffset.y, 0.0f) - vHalfOffset;

            GameObject coCardWidget = (GameObject)Instantiate(_CardPrefab);
            coCardWidget.name = strCardName;
            card_slot._Transform = coCardWidget.transform;
            card_slot._GameObject = coCardWidget;
            // All cards start under the collected pivot; EvShowCardsGrid and EvShowCardsCollected
            // reparent them on every switch.
            card_slot._Transform.parent = _CardsCollectedPivot.transform;
            card_slot._GridPosition = vPosition;
            // The strip index counts only collected cards, so those sit at consecutive spacings;
            // an uncollected card takes the index of the next collected one but is inactive in
            // that view.
            vPosition = new Vector3(nPosCollected * _CollectedCardsOffset, 0.0f, 0.0f);
            card_slot._CollectedPosition = vPosition;
            card_slot._Transform.localPosition = card_slot._CollectedPosition;
            card_slot._Transform.localRotation = Quaternion.identity;
            card_slot._Transform.localScale = new Vector3(20.0f, 20.0f, 20.0f);

            card_slot._BestiaryCard = coCardWidget.GetComponent<BestiaryCard>();
            // Label is the bestiary number, zero-padded: 3 becomes "03".
            card_slot._BestiaryCard._Number.text = nNumCard.ToString("D2");

            // A card counts as collected only with data and a positive count; otherwise SetCard is
            // not called and no button is created for it.
            if (coCardData != null && coCardData._NumCollected > 0)
            {
                nPosCollected += 1;
                card_slot._BestiaryCard.SetCard(coCardData, false, nNumCard, m_coTransformCamera3D);

                card_slot._Collected = true;

                GameObject coBtnCardWidget = (GameObject)Instantiate(_ButtonCardPrefab);
                BtnSelectCard btnSelectCard = coBtnCardWidget.GetComponent<BtnSelectCard>();

                // Without a BtnSelectCard component the widget is created but never registered, so
                // that card has no button to select it.
                if (btnSelectCard != null)
                {
                    card_slot._Button = btnSelectCard;
                    btnSelectCard._Name.text = nNumCard.ToString("D2");
                    coBtnCardWidget.transform.parent = _ButtonsMover.transform;
                    coBtnCardWidget.transform.localPosition = vPosButton;
                    coBtnCardWidget.name = strCardName;
                    vPosButton += vOffsetButtonCards;

                    m_vAllButtons.Add(strCardName, btnSelectCard);
                    // Collected into a copy of the components, which replaces _Components after
                    // the loop.
                    vAllComponents.Add(btnSelectCard);
                }
            }


            m_vCardSlots.Add(strCardName, card_slot);
        }

        _Components = vAllComponents.ToArray();
    }

    /// <summary>
    /// Each time the dialog is shown: input is off while the shared and per-card flip states are
    /// cleared, then after 0.2 s the grid opens and input returns.
    /// </summary>
    private IEnumerator InitLabels()
    {

        _FaderPlane.material.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        _VignetteMask.material.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        m_bFlipAll = false;
        GameInput.IsActive = false;
        yield return 0;        
        Dictionary<string, CardSlot>.Enumerator itCardSlots = m_vCardSlots.GetEnumerator();
        while (itCardSlots.MoveNext())
        {
            CardSlot card_slot = itCardSlots.Current.Value;
            card_slot._BestiaryCard.IsRewersVisible = false;
            card_slot._Flipped = false;
        }

        yield return new WaitForSeconds(0.2f);

        EvShowCardsGrid();
        GameInput.IsActive = true;        
    }

    protected override void Start()
    {
            
        // Hidden through the override, so InitLabels is not started here.
        Visible = false;
        if (QualityManager._Selected == null)
        {
            Application.targetFrameRate = -1;
        }
        // Init extends _Components with the card buttons before base.Start runs.
        Init();
        base.Start();
        Dictionary<string, BtnSelectCard>.Enumerator itAllCard = m_vAllButtons.GetEnumerator();
        SetGamePadSetFocus(_ButtonsMover);

        _ButtonsMover.Init(TSingleton<GUICamera>.singleton);
        // Every button, the flip-all one included, is added to the mover and initialised; focus
        // then starts on the flip-all button.
        while (itAllCard.MoveNext())
        {
            _ButtonsMover.AddButton(itAllCard.Current.Value.transform);
            itAllCard.Current.Value.Init();
        }
        _ButtonsMover.SetFoucus("Btn_Card_All");
        // Static event, which is why OnDestroy removes this handler.
        BtnSelectCard.EventCardSelected += EvCardSelected;

    }

    public override void OnDestroy()
    {
        BtnSelectCard.EventCardSelected -= EvCardSelected;
        base.OnDestroy();
    }

    /// <summary>
    /// Toggles the shared flip state and flips each collected card with a 0.015 s stagger, keeping
    /// flip-all closed until the last flip should be over. Example: with 10 collected cards fDelay
    /// ends at 0.15, so the gate reopens after 0.75 s.
    /// </summary>
    IEnumerator FlipAllCards()
    {
        n_bFlipAllEnabled = false;
        m_btnAllCards.PlayAudio(TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
        m_bFlipAll = !m_bFlipAll;

        float fDelay = 0.0f;
        Dictionary<string, CardSlot>.Enumerator itCardslot = m_vCardSlots.GetEnumerator();
        while (itCardslot.MoveNext())
        {
            CardSlot card_slot = itCardslot.Current.Value;
            if (card_slot._Collected)
            {
                card_slot._Flipped = m_bFlipAll;
                card_slot._BestiaryCard.Flip(fDelay);
                fDelay += 0.015f;
            }
        }

        yield return new WaitForSeconds(fDelay + 0.6f);

        n_bFlipAllEnabled = true;
        yield return 0;
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        base.EvGamePadButtonPressed(eButton, nGamePadId);

        // Enter flips only the selected card in the strip, and its flag and sound change only when
        // Flip returns true; with no selection, Enter runs flip-all if the gate is open.
        if (eButton == GamePad.EGamePadButton.ButtonEnter)
        {
            if (m_SelectedCard != null)
            {
                if (m_SelectedCard._BestiaryCard.Flip())
                {
                    m_SelectedCard._Button.PlayAudio(TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
                    m_SelectedCard._Flipped = !m_SelectedCard._Flipped;
                }
            }
            else if(n_bFlipAllEnabled)
            {
                StartCoroutine(FlipAllCards());
            }
        }
    }

    /// <summary>
    /// Removes itself first so a later end of the fade does not repeat the exit to the main menu.
    /// </summary>
    private void EvFadeScreenEndShowing()
    {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    public override void EvKeyESCPressed()
    {
        base.EvKeyESCPressed();
        // In grid view ESC fades the screen and leaves for the main menu when the fade ends; in
        // the strip it only moves focus to the flip-all button.
        if (IsGridVisible)
        {
            TSingleton<FadeScreen>.singleton.Visible = true;
            // Removing before adding keeps a single subscription if ESC is pressed again during
            // the fade.
            FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
            FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
        }
        else
        {
            _ButtonsMover.SetFoucus("Btn_Card_All");
        }
    }

    /// <summary>
    /// Any selection closes the flip-all gate. In the strip, a card name slides the strip to centre
    /// that card; in grid view it darkens the screen, brings in the vignette and opens the strip on
    /// that card. A name with no card slot returns to the grid.
    /// </summary>
    private void EvCardSelected(string strName)
    {
        n_bFlipAllEnabled = false;
        if (m_vCardSlots.ContainsKey(strName))
        {
            if (!IsGridVisible)
            {
                Go.killAllTweensWithTarget(_CardsCollectedPivot.transform);
                m_SelectedCard = m_vCardSlots[strName];

                // Moves the pivot so the card's rotated local offset lands on the resting
                // position. Example: with _CollectedCardsOffset 1.5 the third collected card has
                // local x 3, so the pivot shifts 3 units against its own x.
                Vector3 vDestPosition = m_vCardsCollectedPivotPosition - _CardsCollectedPivot.transform.rotation * m_SelectedCard._CollectedPosition;

                Go.to(_CardsCollectedPivot.transform, 0.15f, new GoTweenConfig().position(vDestPosition).setEaseType(GoEaseType.Linear));
            }
            else
            {
                Go.killAllTweensWithTarget(_FaderPlane.material);
                Go.to(_FaderPlane.material, 0.2f, new GoTweenConfig().materialColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), "_Color").setEaseType(GoEaseType.CubicIn));

                Go.killAllTweensWithTarget(_VignetteMask.material);
                Go.to(_VignetteMask.material, 0.7f, new GoTweenConfig().materialColor(m_VignetteColor, "_Color").setEaseType(GoEaseType.CubicIn));
                IsGridVisible = true;
                Go.killAllTweensWithTarget(_CardsGridPivot.transform);
                m_SelectedCard = m_vCardSlots[strName];
                // Tweening to the current position moves nothing and only gives a 0.1 s wait while
                // the screen darkens before the strip is built.
                Go.to(_CardsGridPivot.transform, 0.1f, new GoTweenConfig().position(_CardsGridPivot.transform.position).setEaseType(GoEaseType.Linear).onComplete(f => EvShowCardsCollected()));
            }
        }
        else
        {
            ShowGrid();
        }
    }

    /// <summary>
    /// Leaves the strip: shows each card's reverse by its own flip flag, fades out the vignette and
    /// fades to black, clears the selection, then after a 0.1 s motionless tween rebuilds the grid.
    /// </summary>
    private void ShowGrid()
    {
        Dictionary<string, CardSlot>.Enumerator itCardSlot = m_vCardSlots.GetEnumerator();
        while (itCardSlot.MoveNext())
        {
            CardSlot card_slot = itCardSlot.Current.Value;
            card_slot._BestiaryCard.ShowRewers(card_slot._Flipped);
        }

        Go.killAllTweensWithTarget(_VignetteMask.material);
        Go.to(_VignetteMask.material, 0.2f, new GoTweenConfig().materialColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), "_Color").setEaseType(GoEaseType.CubicIn));

        Go.killAllTweensWithTarget(_FaderPlane.material);
        Go.to(_FaderPlane.material, 0.2f, new GoTweenConfig().materialColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), "_Color").setEaseType(GoEaseType.CubicIn));

        Go.killAllTweensWithTarget(_CardsCollectedPivot.transform);
        m_SelectedCard = null;
        Go.to(_CardsCollectedPivot.transform, 0.1f, new GoTweenConfig().position(_CardsCollectedPivot.transform.position).setEaseType(GoEaseType.Linear).onComplete(f => EvShowCardsGrid()));
    }

    /// <summary>
    /// Fades in from black over 0.7 s, puts every card, collected or not, under the grid pivot at
    /// its cell, applies m_bFlipAll to the collected ones and reopens flip-all.
    /// </summary>
    private void EvShowCardsGrid()
    {
        Go.killAllTweensWithTarget(_FaderPlane.material);
        Go.to(_FaderPlane.material, 0.7f, new GoTweenConfig().materialColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), "_Color").setEaseType(GoEaseType.CubicIn));

        Dictionary<string, CardSlot>.Enumerator itCardSlot = m_vCardSlots.GetEnumerator();

        Transform coParent = _CardsGridPivot.transform;

        // Both pivots go to their offscreen points; the grid pivot is set back to rest further
        // down, so only the strip stays away.
        _CardsGridPivot.transform.position = m_vGridOffscreenPosition;
        _CardsCollectedPivot.transform.position = m_vCollectedOffscreenPosition;

        IsGridVisible = true;

        while (itCardSlot.MoveNext())
        {
            CardSlot card_slot = itCardSlot.Current.Value;
            card_slot._GameObject.SetActive(true);
            card_slot._Transform.parent = coParent;
            card_slot._Transform.localPosition = card_slot._GridPosition;

            if (card_slot._Collected)
            {
                // Collected cards take the shared flag here, not their own _Flipped.
                card_slot._BestiaryCard.ShowRewers(m_bFlipAll);
            }
        }
        
        Go.killAllTweensWithTarget(_CardsGridPivot.transform);
        _CardsGridPivot.transform.position = m_vCardsGridPivotPosition;

        Go.to(_CardsGridPivot.transform, 0.2f, new GoTweenConfig().position(m_vCardsGridPivotPosition).setEaseType(GoEaseType.Linear));
        
        n_bFlipAllEnabled = true;
    }

    /// <summary>
    /// Hides the grid and reparents all cards under the strip pivot with only collected ones
    /// active, showing a reverse only where a collected card is flipped. The pivot is placed so the
    /// selected card, if any, sits at the resting position, then given an elastic tween.
    /// </summary>
    private void EvShowCardsCollected()
    {
        Go.killAllTweensWithTarget(_FaderPlane.material);
        Go.to(_FaderPlane.material, 0.7f, new GoTweenConfig().materialColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), "_Color").setEaseType(GoEaseType.CubicIn));

        Dictionary<string, CardSlot>.Enumerator itCardSlot = m_vCardSlots.GetEnumerator();

        Transform coParent = _CardsCollectedPivot.transform;

        _CardsCollectedPivot.transform.position = m_vCollectedOffscreenPosition;

        IsGridVisible = false;
        while (itCardSlot.MoveNext())
        {
            CardSlot card_slot = itCardSlot.Current.Value;
            card_slot._GameObject.SetActive(card_slot._Collected);
            card_slot._Transform.parent = coParent;
            card_slot._Transform.localPosition = card_slot._CollectedPosition;
            card_slot._BestiaryCard.ShowRewers(card_slot._Flipped && card_slot._Collected);

        }
        Go.killAllTweensWithTarget(_CardsCollectedPivot.transform);

        Vector3 vDestPosition = m_vCardsCollectedPivotPosition;
        if (m_SelectedCard != null)
        {
            vDestPosition = m_vCardsCollectedPivotPosition - _CardsCollectedPivot.transform.rotation * m_SelectedCard._CollectedPosition;
        }
        _CardsCollectedPivot.transform.position = vDestPosition;

        Go.to(_CardsCollectedPivot.transform, 0.25f, new GoTweenConfig().position(vDestPosition).setEaseType(GoEaseType.ElasticOut));
    }
}
