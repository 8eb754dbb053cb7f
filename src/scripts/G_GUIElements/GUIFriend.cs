/*
 * Fills one friend entry with its index, name, score, background colour and invite button, and
 * keeps a player ID and a count of stars waiting to be harvested. Callers fill a blank entry with
 * InitEmpty, or use an InitForGC overload, which stores the player ID and then calls the
 * single-field setters. HarvestStars then uses the stored ID and star count to add the stars to
 * the saved totals. Awake caches the transform, and the position, rotation and parent accessors
 * depend on it.
 */
using UnityEngine;

public class GUIFriend : MonoBehaviour
{
	public Color[] _BgrColors;
	public Renderer _AvatarRenderer;
	public GameObject _AvatarBgr;
	public Renderer _BgrRenderer;
	public Renderer _BgrPointsRenderer;
	public TextMesh _FriendName;
	public TextMesh _FriendScore;
	public TextMesh _FriendIndex;
	public TButton _InviteButton;
	
	
	public Color _ColorHarvestingDisabled;
	public Material _MaterialStarHarvestingDisabled;

	
	/// <summary>
	/// Player ID used to build the preference key in HarvestStars; it stays empty until SetFriendID
	/// or an InitForGC overload runs.
	/// </summary>
	string m_friend_id = string.Empty;
	
	int m_nStarsToHarvest = 0;
	
	int m_index = 0;
	
	Transform m_COTransform;



	
	public bool HasStarsToHarvest
	{
		get
		{
			return m_nStarsToHarvest > 0;
		}
	}	
	
	public Vector3 LocalPosition
	{
		get
		{
			return m_COTransform.localPosition;
		}
		
		set
		{
			m_COTransform.localPosition = value;
		}
	}
	
	public Quaternion LocalRotation
	{
		get
		{
			return m_COTransform.localRotation;
		}
		
		set
		{
			m_COTransform.localRotation = value;
		}
	}
	
	public Transform Parent
	{
		set
		{
			m_COTransform.parent = value;
		}
	}
	
	public Transform COTransform
	{
		get
		{
			return m_COTransform;
		}
	}
	
	
	/// <summary>
	/// The LocalPosition, LocalRotation, Parent and COTransform accessors all read this cached
	/// transform, so they need Awake to have run first.
	/// </summary>
	void Awake()
	{
		m_COTransform = transform;
	}
	
	/// <summary>
	/// An index at or past the end of _BgrColors leaves both colours unchanged; reading
	/// Renderer.material gives each renderer its own material instance before tinting it.
	/// </summary>
	public void SetBgrColor(int nIndex)
	{
		if (nIndex < _BgrColors.Length)
		{
			_BgrRenderer.material.color = _BgrColors[nIndex];
			
			if (_BgrPointsRenderer)
			{
				_BgrPointsRenderer.material.color = _BgrColors[nIndex];
			}
		}
	}
	
	/// <summary>
	/// Names longer than 20 characters are cut to their first 20 before upper-casing; null or empty
	/// shows PLAYER instead.
	/// </summary>
	public void SetFriendName(string strName)
	{
		if (!string.IsNullOrEmpty(strName))
		{
			if (strName.Length > 20)
			{
				strName = strName.Substring(0, 20);
			}
			
			_FriendName.text = strName.ToUpper();
		}
		else
		{
			_FriendName.text = "PLAYER";
		}
	}

	public void SetFriendScore(int nScore)
	{
		if (nScore >= 0)
		{
			_FriendScore.gameObject.SetActive(true);
			
			
			// D9 zero-pads to nine digits, then spaces go after the third and sixth digits: 12345
			// becomes 000012345, then 000 012345, then 000 012 345.
			string strScore = nScore.ToString("D9");
			strScore = strScore.Insert(3, " ");
			strScore = strScore.Insert(7, " ");
			_FriendScore.text = strScore;
		}
		else
		{
			_FriendScore.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A negative index hides the text; otherwise D2 pads to two digits, so 5 shows as 05.
	/// </summary>
	public void SetFriendIndex(int nIndex)
	{
		if (nIndex >= 0)
		{
			_FriendIndex.gameObject.SetActive(true);
			_FriendIndex.text = nIndex.ToString("D2");
		}
		else
		{
			_FriendIndex.gameObject.SetActive(false);
		}
	}
	
	public void SetHarvestStars(int stars_no)
	{
		m_nStarsToHarvest = stars_no;
	}
	
	public void ShowStarsToharvest()
	{
	}
		
	public void SetFriendID(string id, int index)
	{
		m_friend_id = id;
		m_index = index;
	}
	
	public string FriendID
	{
		get
		{
			return m_friend_id;
		}
	}
	
	public int GetIndex()
	{
		return m_index;
	}
	
	
	/// <summary>
	/// Passing -1 hides the index and score, an empty name shows PLAYER, and colour 0 is used; the
	/// stored ID and star count are left unchanged.
	/// </summary>
	public void InitEmpty()
	{
		SetFriendIndex(-1);
		SetFriendName(string.Empty);
		SetFriendScore(-1);
		
		SetBgrColor(0);
		
		if (_InviteButton)
		{
			_InviteButton.SetVisible(false);
		}
		
		_AvatarBgr.SetActive(false);
	}
	
	public void InitForGC(int nIndex, string strName, int nScore, int nBgrColorIndex, bool bIsPlaying, string strPlayerID)
	{
		m_friend_id = strPlayerID;

		SetFriendIndex(nIndex);
		SetFriendName(strName);
		SetFriendScore(nScore);
		
		SetBgrColor(nBgrColorIndex);
		
		if (_InviteButton)
		{
			// The invite button shows only for entries that are not playing.
			_InviteButton.SetVisible(!bIsPlaying);
		}
	}
	
	public void InitForGC(int nIndex, string strName, int nScore, int nBgrColorIndex, int nHarvestStars, string strPlayerID)
	{
		m_friend_id = strPlayerID;
		
		SetFriendIndex(nIndex);
		SetFriendName(strName);
		SetFriendScore(nScore);
		
		SetBgrColor(nBgrColorIndex);

		if (_InviteButton)
		{
			_InviteButton.SetVisible(false);
		}
		
		// This overload always hides the invite button and records the stars that HarvestStars
		// will later add.
		SetHarvestStars(nHarvestStars);
	}
	
	/// <summary>
	/// Clears the harvest_&lt;id&gt; preference, adds the pending stars to both the saved current
	/// count and the total statistic, then zeroes the count so a second call adds nothing.
	/// </summary>
	public void HarvestStars()
	{
		PlayerPrefsWrapper.SetInt("harvest_" + m_friend_id, 0);
		

		SaveGame.CurrentNumCollectedStars += m_nStarsToHarvest;
		
		GameStatistics.StarsTotalCollected += m_nStarsToHarvest;
				
		
		m_nStarsToHarvest = 0;
	}
	
	public void SetPlayerColor(Color vColor)
	{
		_FriendName.color = vColor;
		_FriendScore.color = vColor;
		_FriendIndex.color = vColor;
	}
}
