/*
 * Runs a social-login prompt panel that also shows a grouped nine-digit hi-score. Init records the
 * parent and local position that Hide restores via ResetPos, so Init must run first. Show sets the
 * buttons and reward text from the Game Center login state, then either hides the score or fills
 * it from the stage or global hi-score. A first-time Facebook login event, held from Awake to
 * OnDestroy, refreshes the reward text.
 */
using UnityEngine;
 
public class DialogSocials : MonoBehaviour
{
 
	public GameObject _Root;
	public TButton _BtnFacebook;
	public TButton _BtnGooglePlus;
	public int _NumStarsForLogInToFB = 250;
	public TextMesh _TxtYourScore;
	public GameObject _CashForLogInTournament;
	public GameObject _CashForLogInNoTournament;
	public GameObject _NoCashNoTournament;
	public GameObject _NoCashTournament;
	public GameObject _Score;

	private Vector3 m_vInitPos = Vector3.zero;
	private Transform m_COParent;
	private bool m_bShowStageHiScore = true;

	public bool ShowStageHiScore { get { return m_bShowStageHiScore; } set {m_bShowStageHiScore = value; } }

	void Awake()
	{
		IDFacebookWrapper.EventLoggedForTheFirstTime += EvLoggedtoFacebookFirstTime;
	}

	void OnDestroy()
	{
		IDFacebookWrapper.EventLoggedForTheFirstTime -= EvLoggedtoFacebookFirstTime;
	}

	public void Init()
	{
		m_vInitPos = transform.localPosition;
		m_COParent = transform.parent;
	}

	public void Show()
	{
		_BtnFacebook.Visible = false;
		_BtnGooglePlus.Visible = !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn;
		_Root.SetActive(true);
		UpdateText();

		// With Game Center logged in and any live or cached app friends, the score object is
		// hidden and the score text is left untouched.
		if(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn
			&& (TSingleton<FriendsManager>.singleton.NumAllAppFriends > 0 || TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0))
		{
			if(_Score != null)
			{
				_Score.SetActive(false);
			}
			return;
		}
		else if(m_bShowStageHiScore)
		{
			// Pads to nine digits, then groups in threes: 1234567 becomes 001234567, then 001
			// 234567, then 001 234 567. Longer values keep all their digits, so the grouping
			// shifts.
			string nHS = PlayerPrefsWrapper.GetIntSecure(GameSettings.ShortSelectedStageName + "_HiS", 0).ToString("D9");
			nHS = nHS.Insert(3, " ");
			nHS = nHS.Insert(7, " ");
			_TxtYourScore.text = nHS;
		}
		else
		{
			string nHS = GlobalGameData.GlobalHiScore.ToString("D9");
			nHS = nHS.Insert(3, " ");
			nHS = nHS.Insert(7, " ");
			_TxtYourScore.text = nHS;
		}

		if(_Score != null)
		{
			_Score.SetActive(true);
		}

	}

	public void Hide()
	{
		ResetPos();
		_Root.SetActive(false);
	}

	void EvLoggedtoFacebookFirstTime()
	{
		UpdateText();
	}

	void UpdateText()
	{
		// Exactly one of the four reward objects ends up active. Facebook login state picks the
		// Cash or NoCash pair, and Game Center login picks NoTournament over Tournament.
		if(!IDFacebookWrapper.HasLoggedToFB)
		{
			_CashForLogInNoTournament.SetActive(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
			_CashForLogInTournament.SetActive(!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
			_NoCashNoTournament.SetActive(false);
			_NoCashTournament.SetActive(false);
		}
		else
		{
			_CashForLogInTournament.SetActive(false);
			_CashForLogInNoTournament.SetActive(false);
			_NoCashNoTournament.SetActive(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
			_NoCashTournament.SetActive(!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
		}
	}

	public void ResetPos()
	{
		transform.parent = m_COParent;
		transform.localPosition = m_vInitPos;
	}

	public bool CanShowDialog()
	{
		return !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn;
	}

}
