/*
 * Drives one bestiary card in the scene. It fills the card's sprites and text from card data,
 * fades the card, moves it by fading out and back in, and flips it half a turn around a pivot.
 * Awake records each renderer's starting colour so that MasterAlpha can later reapply those
 * colours with a new alpha through UpdateSize. SetCard must run before a flip, because Flip
 * refuses until a card is set and the side check needs the camera transform that SetCard stores.
 * While a flip runs, Update compares the pivot's facing with the camera to swap front and back,
 * and turns rotation speed into a trail texture offset.
 */
using System;
using UnityEngine;

public class BestiaryCard : MonoBehaviour
{
	public GameObject _Root;

	public TextMesh _Number;

	public TextMesh _Label;

	public TextMesh _CardID;

	public Sprite _GoldBkgSprite;

	public Sprite _GoldRewersSprite;

	public GameObject _Rewers;

	public SpriteRenderer _EmptyCard;

	public SpriteRenderer _Background;

	public SpriteRenderer _Card;

	public SpriteRenderer _CardRewers;

	public SpriteRenderer _Icon;

	public Renderer[] _Trails;

	public float _TrailTextureOffset = 0.6f;

	public float _TrailDampTime = 0.4f;

	public Color _GoldNormal;

	public Color _GoldAdditive;

	private bool m_bShowRewers;

	private Material[] m_TrailMaterials;

	/// <summary>
	/// Rotation in degrees, accumulated from frame deltas, clamped to ±120 and damped back toward
	/// zero. It drives the trail offset and decides whether the trails stay on.
	/// </summary>
	private float m_fAngle;

	private Quaternion m_qPrevRotation;

	private float m_fAngleSmoothDampVelocity;

	private bool m_bTrailEnabled;

	private Transform m_RotationPivot;

	private Transform m_coTransformCamera;

	private Color Number_org;

	private Color Card_org;

	private Color Bkg_org;

	private Color Rewers_org;

	private Color Label_org;

	private Color Icon_org;

	private Color CardID_org;

	private Color EmptyCard_org;

	private GoTweenFlow flow;

	private float master_size = 1f;

	private float master_alpha = 1f;

	private float set_master_size = -1f;

	private int active_size_range = -1;

	private bool flipping;

	private bool card_visible;

	private int cards_no;

	/// <summary>
	/// Sign of the last camera-facing check. Zero means there is no reading yet, so the next check
	/// only records a sign and does not toggle the back.
	/// </summary>
	private int m_nDotSign;

	public bool IsRewersVisible
	{
		get
		{
			return m_bShowRewers;
		}
		set
		{
			if (m_bShowRewers != value)
			{
				m_bShowRewers = value;
				_Rewers.gameObject.SetActive(m_bShowRewers);
			}
		}
	}

	public Vector3 MoveTargetPosition { get; set; }

	public float MasterSize
	{
		get
		{
			return master_size;
		}
		set
		{
			master_size = value;
			// Setting either property reapplies alpha, but UpdateSize only acts while master_size
			// is between 0 and 1.
			UpdateSize();
		}
	}

	public float MasterAlpha
	{
		get
		{
			return master_alpha;
		}
		set
		{
			master_alpha = value;
			UpdateSize();
		}
	}

	private void Awake()
	{
		Number_org = _Number.color;
		Card_org = _Card.color;
		Bkg_org = _Background.color;
		Rewers_org = _CardRewers.color;
		Label_org = _Label.color;
		Icon_org = _Icon.color;
		CardID_org = _CardID.color;
		EmptyCard_org = _EmptyCard.color;
		// Zero lies inside UpdateSize's range, so the recorded colours are written back at once
		// with master_alpha 1.
		MasterSize = 0f;
		_Background.enabled = false;
		_Card.enabled = false;
		_Number.renderer.sortingOrder = 0;
		_Label.renderer.sortingOrder = 5;
		_CardID.renderer.sortingOrder = 5;
		m_bShowRewers = _Rewers.activeSelf;
		Vector3 localScale = _Rewers.transform.localScale;
		// Negating x scale cancels the left-right mirroring that a half turn about y causes, so
		// the back reads correctly when it faces the camera.
		localScale.x *= -1f;
		_Rewers.transform.localScale = localScale;
		if (_Trails != null && _Trails.Length > 0)
		{
			m_TrailMaterials = new Material[_Trails.Length];
			for (int i = 0; i < _Trails.Length; i++)
			{
				// Renderer.material returns a per-renderer instance, so later offset changes touch
				// only these trails.
				m_TrailMaterials[i] = _Trails[i].material;
				_Trails[i].enabled = false;
			}
		}
		m_RotationPivot = _Root.transform;
		m_qPrevRotation = m_RotationPivot.localRotation;
	}

	private void Start()
	{
	}

	private void CheckSide()
	{
		Vector3 normalized = (m_coTransformCamera.position - m_RotationPivot.position).normalized;
		// Mathf.Sign yields 1 for zero or positive input and -1 otherwise, so num is always 1 or
		// -1.
		int num = Mathf.RoundToInt(Mathf.Sign(Vector3.Dot(normalized, m_RotationPivot.forward)));
		// A sign change means the pivot passed edge-on to the camera, which is when the back
		// should appear or disappear.
		if (m_nDotSign != 0 && m_nDotSign != num)
		{
			IsRewersVisible = !m_bShowRewers;
		}
		m_nDotSign = num;
	}

	private void Update()
	{
		if (!m_bTrailEnabled && !flipping)
		{
			return;
		}
		if (flipping)
		{
			CheckSide();
		}
		// Quaternion.Angle is never negative, so each frame's turn adds to m_fAngle. For example,
		// at 50 degrees x is 1 - 0.5 = 0.5, and the offset is 0.5 × 0.6 = 0.3.
		float num = Quaternion.Angle(m_qPrevRotation, m_RotationPivot.localRotation);
		m_qPrevRotation = m_RotationPivot.localRotation;
		m_fAngle = Mathf.Clamp(m_fAngle + num, -120f, 120f);
		Vector2 zero = Vector2.zero;
		zero.x = 1f - Mathf.Clamp01(m_fAngle / 100f);
		for (int i = 0; i < m_TrailMaterials.Length; i++)
		{
			m_TrailMaterials[i].mainTextureOffset = zero * _TrailTextureOffset;
		}
		m_fAngle = Mathf.SmoothDamp(m_fAngle, 0f, ref m_fAngleSmoothDampVelocity, _TrailDampTime);
		// Trails stay on for the whole flip, then switch off once damping brings the angle below
		// one degree.
		bool flag = Mathf.Abs(m_fAngle) >= 1f || flipping;
		if (flag != m_bTrailEnabled)
		{
			m_bTrailEnabled = flag;
			for (int j = 0; j < _Trails.Length; j++)
			{
				_Trails[j].enabled = flag;
			}
		}
	}

	private void UpdateSize()
	{
		if (master_size >= 0f && master_size <= 1f)
		{
			Number_org.a = master_alpha;
			_Number.color = Number_org;
			Card_org.a = master_alpha;
			_Card.color = Card_org;
			Bkg_org.a = master_alpha;
			_Background.color = Bkg_org;
			Rewers_org.a = master_alpha;
			_CardRewers.color = Rewers_org;
			set_master_size = master_size;
			Label_org.a = master_alpha;
			_Label.color = Label_org;
			Icon_org.a = master_alpha;
			_Icon.color = Icon_org;
			CardID_org.a = master_alpha;
			_CardID.color = CardID_org;
			// Multiplying keeps the empty card's own alpha as a factor instead of replacing it.
			_EmptyCard.color = EmptyCard_org * new Color(1f, 1f, 1f, master_alpha);
		}
	}

	public void SetNumber(int number)
	{
		// The "00" format pads to two digits, so 7 becomes "07".
		_Number.text = number.ToString("00");
	}

	public void ChangeAlpha(float new_alpha, Action onDone)
	{
		// Destroys the previous fade so that two tweens never drive MasterAlpha at once.
		if (flow != null)
		{
			flow.destroy();
		}
		flow = new GoTweenFlow();
		// Tweens the MasterAlpha property by name, so each step passes through its setter and
		// UpdateSize.
		flow.insert(0f, new GoTween(this, 0.1f, new GoTweenConfig().floatProp("MasterAlpha", new_alpha).setEaseType(GoEaseType.Linear)));
		flow.autoRemoveOnComplete = true;
		flow.setOnCompleteHandler(delegate
		{
			if (onDone != null)
			{
				onDone();
			}
		});
		flow.play();
	}

	public void Move(Vector3 new_position, bool show_after_move = true)
	{
		MoveTargetPosition = new_position;
		// Under 0.1 units away, only the target is recorded and no fade is played.
		if (Vector3.Distance(new_position, base.transform.position) < 0.1f)
		{
			return;
		}
		GoTweenFlow goTweenFlow = new GoTweenFlow();
		GoTween goTween = new GoTween(this, 0.1f, new GoTweenConfig().floatProp("MasterAlpha", 0f).setEaseType(GoEaseType.Linear));
		// The card jumps only once alpha reaches zero, so the move happens while it is invisible.
		goTween.setOnCompleteHandler(delegate
		{
			base.transform.position = new_position;
			MoveTargetPosition = new_position;
		});
		goTweenFlow.insert(0.01f, goTween);
		if (show_after_move)
		{
			// Starts at 0.11, just after the 0.1-second fade-out inserted at 0.01 ends.
			goTweenFlow.insert(0.11f, new GoTween(this, 0.1f, new GoTweenConfig().floatProp("MasterAlpha", 1f).setEaseType(GoEaseType.Linear)));
		}
		goTweenFlow.autoRemoveOnComplete = true;
		goTweenFlow.play();
	}

	public void MoveInstant(Vector3 new_position)
	{
		base.transform.position = new_position;
	}

	public void SetCard(CardsManager.CardData card, bool gold, int number, Transform coTransformCamera)
	{
		Sprite sprite = card._Card.LoadSprite();
		m_coTransformCamera = coTransformCamera;
		// Clears the stored side so the first check for the new card does not toggle the back.
		m_nDotSign = 0;
		_Card.enabled = true;
		_Card.sprite = sprite;
		_Background.enabled = true;
		_CardID.text = number.ToString("00");
		_Number.text = number.ToString("D2");
		_Label.GetComponent<LocalizationTextMesh>()._TextID = card._Card._DescriptionID;
		_Label.GetComponent<LocalizationTextMesh>().Text = TSingleton<LocalizationManager>.singleton.GetText(card._Card._DescriptionID);
		// Either flag swaps the background and back sprites, but only the card data's gold flag
		// also recolours the label, ID and icon.
		if (gold)
		{
			_Background.sprite = _GoldBkgSprite;
			_CardRewers.sprite = _GoldRewersSprite;
		}
		cards_no = card._NumCollected;
		// Icon IDs start at 1, so ID 1 reads index 0.
		_Icon.sprite = TSingleton<CardsManager>.singleton._CardIconss[card._Card._IconID - 1];
		if (card._Card._Gold)
		{
			_Background.sprite = _GoldBkgSprite;
			_CardRewers.sprite = _GoldRewersSprite;
			_Label.color = _GoldNormal;
			_CardID.color = _GoldNormal;
			_Icon.color = _GoldAdditive;
		}
		// Re-records these colours so later alpha changes keep any gold tint.
		Label_org = _Label.color;
		Icon_org = _Icon.color;
		CardID_org = _CardID.color;
		card_visible = true;
	}

	public void ShowRewers(bool bShow)
	{
		// Stops any running flip tween on the pivot before snapping its rotation.
		Go.killAllTweensWithTarget(m_RotationPivot);
		flipping = false;
		m_bTrailEnabled = false;
		IsRewersVisible = bShow;
		float y = (bShow ? 180 : 0);
		m_RotationPivot.localRotation = Quaternion.Euler(0f, y, 0f);
		m_nDotSign = 0;
		for (int i = 0; i < _Trails.Length; i++)
		{
			_Trails[i].enabled = false;
		}
	}

	public void Flip(float fDelay)
	{
		// Invoke calls FlipDelayed by name after fDelay seconds, which starts a flip without a
		// callback.
		Invoke("FlipDelayed", fDelay);
	}

	private void FlipDelayed()
	{
		Flip(null);
	}

	public bool Flip(Action onDone = null)
	{
		// Returns false when no card has been set or a flip is already running.
		if (!card_visible || flipping)
		{
			return false;
		}
		_Label.GetComponent<LocalizationTextMesh>().UpdateCharacterSize();
		flipping = true;
		// The true flag makes the half turn relative, so each flip adds a further 180 degrees
		// about y to the current rotation.
		Go.to(m_RotationPivot, 0.65f, new GoTweenConfig().localRotation(Quaternion.Euler(0f, 180f, 0f), true).setEaseType(GoEaseType.CubicOut).onComplete(EvOnRotationCompleted));
		return true;
	}

	private void EvOnRotationCompleted(AbstractGoTween coTween)
	{
		Go.removeTween(coTween);
		// Clearing the flag stops the side checks, and the trails then switch off once the angle
		// decays.
		flipping = false;
	}
}
