/*
 * Slides a strip of leaderboard pages sideways in response to touch drags, swipes and gamepad
 * input, and fills each page with a vertical list of score rows. While a drag is active, the input
 * handlers move _Root directly. On release they pick a target page and set a destination x, and
 * Update eases toward it; the component is enabled only during that easing. As the strip nears its
 * target, Update moves the selected dot, may play a pitched sound, and turns back on the page
 * scrollers that were switched off when the drag began. Init computes the x bounds used by
 * dragging, focusing and snapping, so it has to run before those paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingMover : TDialogComponent
{
	/// <summary>
	/// Per-page inspector settings plus the score rows built for that page; the mover calls Init
	/// for each page in Awake and Reset for each page from its own Init.
	/// </summary>
	[Serializable]
	public class PageData
	{
		public Transform _Root;
		public GameObject _FriendPrefab;
		public Color _PlayerNameColor = Color.yellow;
		public TButton _BtnDotSelectPage;
		public Transform _DotRoot;
		public GameObject[] _DotOnOff;
		public float _DotPitch = 1.0f;
		public DialogCOScrollerOpt _Scroll;
		public TextMesh _TextPageTitle;

		/// <summary>
		/// Every instantiated row in top-to-bottom order, including blank and hidden padding rows;
		/// this order is the order handed to the scroller.
		/// </summary>
		List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
		/// <summary>
		/// Maps a player id to its row, so each id gets at most one row per build.
		/// </summary>
		Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
		List<IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();
		Color m_DefaultPlayerNameColor;

		Vector3 m_vInitPos;

		/// <summary>
		/// Element 0 of _DotOnOff is active when the page is selected and element 1 when it is not,
		/// so the array needs at least two entries.
		/// </summary>
		public bool Selected
		{
			set
			{
				_DotOnOff[0].SetActive(value);
				_DotOnOff[1].SetActive(!value);
			}
		}

		public Vector3 InitPos
		{
			get { return m_vInitPos; }
		}

		/// <summary>
		/// Records the root's starting local position; the mover subtracts its x from its own start
		/// x to find where the strip must sit to show this page.
		/// </summary>
		public void Init(Transform coParent)
		{
			m_vInitPos = _Root.localPosition;
		}

		public void Move(Vector3 vDelta)
		{
			_Root.localPosition += vDelta;
		}

		/// <summary>
		/// Returns the page to its start position and hides the existing rows and the slider
		/// without destroying them; the next InitScroll destroys and rebuilds them.
		/// </summary>
		public void Reset()
		{
			_Root.localPosition = m_vInitPos;
			for(int i = 0; i < m_vFriendsSlot.Count; i++)
			{
				m_vFriendsSlot[i].gameObject.SetActive(false);
			}
			_Scroll._Slider.Visible = false;
		}

		/// <summary>
		/// Rebuilds the rows from one ranking list: destroys the old rows, then adds one row per id
		/// not yet seen, each _ItemExt.y below the previous one. The first row starts at the
		/// prefab's own y; for example, a prefab y of 10 and an item height of 5 give rows at 10,
		/// 5, 0 and so on. An empty list leaves the page with no rows and skips the scroller
		/// update.
		/// </summary>
		public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers)
		{
			m_vFriendsSlotDictionary.Clear();
			m_vFriendsScores.Clear();

			// Unity defers Destroy to the end of the frame, so the old rows can still exist
			// briefly while the new ones are added.
			if(m_vFriendsSlot != null && m_vFriendsSlot.Count > 0)
			{
				for(int i = 0; i < m_vFriendsSlot.Count; i++)
				{
					UnityEngine.Object.Destroy(m_vFriendsSlot[i].gameObject);
				}
				m_vFriendsSlot.Clear();
				m_vFriendsSlotDictionary.Clear();
			}
			if(vPlayers.Count > 0)
			{
				Vector3 vPosition = new Vector3(0, _FriendPrefab.transform.localPosition.y, 0);
				for(int i = 0; i < vPlayers.Count; i++)
				{
					if(!m_vFriendsSlotDictionary.ContainsKey(vPlayers[i]._Id))
					{
						GameObject go = Instantiate(_FriendPrefab) as GameObject;
						m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
						Transform go_transform = go.transform;
						go_transform.parent = _Root;
						go_transform.localPosition = vPosition;
						vPosition -= Vector3.up * _Scroll._ItemExt.y;
						m_vFriendsSlotDictionary.Add(vPlayers[i]._Id, m_vFriendsSlot[i]);
						// (i + 1) % 2 gives 1 for the first row, 0 for the second, and so on, so
						// rows alternate.
						m_vFriendsSlot[i].InitForGC(vPlayers[i]._Rank, vPlayers[i]._Alias, (int)vPlayers[i]._Value, (i + 1) % 2, true, vPlayers[i]._Id);
						if(vPlayers[i]._Avatar)
						{
							m_vFriendsSlot[i]._AvatarRenderer.material.mainTexture = vPlayers[i]._Avatar;
						}

						// Only the local player's row gets the avatar background and the highlight
						// name color.
						if(TSingleton<FriendsManager>.singleton.IsPlayerID(vPlayers[i]._Id))
						{
							m_vFriendsSlot[i]._AvatarBgr.SetActive(true);
							m_vFriendsSlot[i].SetPlayerColor(_PlayerNameColor);
						}
						else
						{
							m_vFriendsSlot[i]._AvatarBgr.SetActive(false);
						}
					}
				}
				Transform[] vTransforms = new Transform[m_vFriendsSlot.Count];
				for(int i = 0; i < vTransforms.Length; i++)
				{
					vTransforms[i] = m_vFriendsSlot[i].transform;
				}
				_Scroll.SetItems(vTransforms);
			}
		}

		/// <summary>
		/// Does the same build as the single-list overload, then, if the social dialog may be
		/// shown, attaches it to the last row and shows it.
		/// </summary>
		public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers, DialogSocials coDialogSocial)
		{
			m_vFriendsSlotDictionary.Clear();
			m_vFriendsScores.Clear();

			if(m_vFriendsSlot != null && m_vFriendsSlot.Count > 0)
			{
				for(int i = 0; i < m_vFriendsSlot.Count; i++)
				{
					UnityEngine.Object.Destroy(m_vFriendsSlot[i].gameObject);
				}
				m_vFriendsSlot.Clear();
				m_vFriendsSlotDictionary.Clear();
			}
			if(vPlayers.Count > 0)
			{
				Vector3 vPosition = new Vector3(0, _FriendPrefab.transform.localPosition.y, 0);
				for(int i = 0; i < vPlayers.Count; i++)
				{
					if(!m_vFriendsSlotDictionary.ContainsKey(vPlayers[i]._Id))
					{
						GameObject go = Instantiate(_FriendPrefab) as GameObject;
						m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
						Transform go_transform = go.transform;
						go_transform.parent = _Root;
						go_transform.localPosition = vPosition;
						vPosition -= Vector3.up * _Scroll._ItemExt.y;
						m_vFriendsSlotDictionary.Add(vPlayers[i]._Id, m_vFriendsSlot[i]);
						m_vFriendsSlot[i].InitForGC(vPlayers[i]._Rank, vPlayers[i]._Alias, (int)vPlayers[i]._Value, (i + 1) % 2, true, vPlayers[i]._Id);
						if(vPlayers[i]._Avatar)
						{
							m_vFriendsSlot[i]._AvatarRenderer.material.mainTexture = vPlayers[i]._Avatar;
						}

						if(TSingleton<FriendsManager>.singleton.IsPlayerID(vPlayers[i]._Id))
						{
							m_vFriendsSlot[i]._AvatarBgr.SetActive(true);
							m_vFriendsSlot[i].SetPlayerColor(_PlayerNameColor);
						}
						else
						{
							m_vFriendsSlot[i]._AvatarBgr.SetActive(false);
						}
					}
				}

				if(coDialogSocial.CanShowDialog())
				{
					Transform t = coDialogSocial.transform;
					t.parent = m_vFriendsSlot[m_vFriendsSlot.Count - 1].transform;
					t.localPosition = new Vector3(0f, -41.5f, 0f);
					// Spacing continues one item height below the last real row.
					vPosition = m_vFriendsSlot[m_vFriendsSlot.Count - 1].LocalPosition - Vector3.up * _Scroll._ItemExt.y;
					// Nine inactive rows are appended below the dialog and are included in the
					// transforms given to the scroller.
					for(int i = 0; i < 9; i++)
					{
						GameObject go = Instantiate(_FriendPrefab) as GameObject;
						m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
						t = go.transform;
						t.parent = _Root;
						t.localPosition = vPosition;
						vPosition -= Vector3.up * _Scroll._ItemExt.y;
						go.SetActive(false);
					}

					coDialogSocial.Show();
				}
				Transform[] vTransforms = new Transform[m_vFriendsSlot.Count];
				for(int i = 0; i < vTransforms.Length; i++)
				{
					vTransforms[i] = m_vFriendsSlot[i].transform;
				}
				_Scroll.SetItems(vTransforms);
			}
		}

		/// <summary>
		/// Builds the top list, then one blank separator row, then the surrounding-rank rows whose
		/// ids were not already shown. The outer check lets the surroundings alone start a build
		/// even when the top list is empty.
		/// </summary>
		public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers, List<IDGameCenterWrapper.GCFriend> vPlayerSurroundings)
		{
			m_vFriendsSlotDictionary.Clear();
			m_vFriendsScores.Clear();
			if(m_vFriendsSlot != null && m_vFriendsSlot.Count > 0)
			{
				for(int i = 0; i < m_vFriendsSlot.Count; i++)
				{
					UnityEngine.Object.Destroy(m_vFriendsSlot[i].gameObject);
				}
				m_vFriendsSlot.Clear();
				m_vFriendsSlotDictionary.Clear();
			}
			if(vPlayers.Count + vPlayerSurroundings.Count > 0)
			{
				GameObject go;
				Transform go_transform;
				Vector3 vPosition = new Vector3(0, _FriendPrefab.transform.localPosition.y, 0);
				for(int i = 0; i < vPlayers.Count; i++)
				{
					if(!m_vFriendsSlotDictionary.ContainsKey(vPlayers[i]._Id))
					{
						go = Instantiate(_FriendPrefab) as GameObject;
						m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
						go_transform = go.transform;
						go_transform.parent = _Root;
						go_transform.localPosition = vPosition;
						vPosition -= Vector3.up * _Scroll._ItemExt.y;
						m_vFriendsSlotDictionary.Add(vPlayers[i]._Id, m_vFriendsSlot[i]);
						m_vFriendsSlot[i].InitForGC(vPlayers[i]._Rank, vPlayers[i]._Alias, (int)vPlayers[i]._Value, (i + 1) % 2, true, vPlayers[i]._Id);
						if(vPlayers[i]._Avatar)
						{
							m_vFriendsSlot[i]._AvatarRenderer.material.mainTexture = vPlayers[i]._Avatar;
						}

						if(TSingleton<FriendsManager>.singleton.IsPlayerID(vPlayers[i]._Id))
						{
							m_vFriendsSlot[i]._AvatarBgr.SetActive(true);
							m_vFriendsSlot[i].SetPlayerColor(_PlayerNameColor);
						}
						else
						{
							m_vFriendsSlot[i]._AvatarBgr.SetActive(false);
						}
					}
				}
				if(vPlayerSurroundings.Count > 0)
				{
					go = Instantiate(_FriendPrefab) as GameObject;
					m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
					go_transform = go.transform;
					go_transform.parent = _Root;
					go_transform.localPosition = vPosition;
					vPosition -= Vector3.up * _Scroll._ItemExt.y;

					m_vFriendsSlot[m_vFriendsSlot.Count - 1].InitEmpty();

					int iPlayer = 0;

					for(int i = 0; i < vPlayerSurroundings.Count; i++)
					{
						// iPlayer counts only the surrounding entries that actually got a row.
						if(!m_vFriendsSlotDictionary.ContainsKey(vPlayerSurroundings[i]._Id))
						{
							iPlayer++;
							go = Instantiate(_FriendPrefab) as GameObject;
							m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
							go_transform = go.transform;
							go_transform.parent = _Root;
							go_transform.localPosition = vPosition;
							vPosition -= Vector3.up * _Scroll._ItemExt.y;
							GUIFriend coSlot = m_vFriendsSlot[m_vFriendsSlot.Count - 1];
							m_vFriendsSlotDictionary.Add(vPlayerSurroundings[i]._Id, coSlot);
							// The alternating flag restarts from the surroundings list's own
							// index.
							coSlot.InitForGC(vPlayerSurroundings[i]._Rank, vPlayerSurroundings[i]._Alias, (int)vPlayerSurroundings[i]._Value, (i + 1) % 2, true, vPlayerSurroundings[i]._Id);
							if(vPlayerSurroundings[i]._Avatar)
							{
								coSlot._AvatarRenderer.material.mainTexture = vPlayerSurroundings[i]._Avatar;
							}

							if(TSingleton<FriendsManager>.singleton.IsPlayerID(vPlayerSurroundings[i]._Id))
							{
								coSlot._AvatarBgr.SetActive(true);
								coSlot.SetPlayerColor(_PlayerNameColor);
							}
							else
							{
								coSlot._AvatarBgr.SetActive(false);
							}
						}
					}
					// If every surrounding entry was a duplicate, the separator is still the last
					// row; it is hidden but stays in the scroller's item list.
					if(iPlayer == 0)
					{
						m_vFriendsSlot[m_vFriendsSlot.Count - 1].gameObject.SetActive(false);
					}
				}
				Transform[] vTransforms = new Transform[m_vFriendsSlot.Count];
				for(int i = 0; i < vTransforms.Length; i++)
				{
					vTransforms[i] = m_vFriendsSlot[i].transform;
				}
				_Scroll.SetItems(vTransforms);
			}
		}
	}

	/// <summary>
	/// Lerp factor per second for easing toward the destination; at 5 and a 0.02 s frame, each
	/// frame covers 10% of the remaining gap.
	/// </summary>
	public float _BackSpeed = 5.0f;
	public float _SpeedMultiplierOnTouchUp = 1f;
	/// <summary>
	/// A drag starts once one frame's horizontal world-space delta, divided by Screen.width,
	/// exceeds this value.
	/// </summary>
	public float _MinPercentToStartDrag = 0.15f;
	public float _DotDist_for_3 = 6f;
	public float _DotDist_for_2 = 4f;
	/// <summary>
	/// Compared with the squared distance to the destination; below it, the selected dot switches.
	/// </summary>
	public float _SwitchDotDistance = 4f;
	/// <summary>
	/// Also compared with the squared distance; below it, the strip snaps into place and Update
	/// stops.
	/// </summary>
	public float _MinDistPosToStop = 0.1f;

	/// <summary>
	/// Only x is read: how far past either end of the page range the root may be dragged.
	/// </summary>
	public Vector2 _MinMaxDrag;
	public Transform _Root;
	public PageData[] _Pages;

	/// <summary>
	/// Used on release to map the root's x back to a page index, and in Init to choose the dot
	/// layout.
	/// </summary>
	int m_nNumUnlockedPages = 1;

	bool m_bDragging = false;
	int m_nPrevSelectedPage;
	int m_nSelectedPage;
	/// <summary>
	/// Root x range set in Init: x is the position that shows the last page, and y the one that
	/// shows the first.
	/// </summary>
	Vector2 m_vMinMaxPosX;
	Vector3 m_vInitPos;
	Vector3 m_vDestPosition;
	Vector3 m_vPrevPosition;
	Vector3 m_vDeltaMove;
	Camera m_COGUICamera;

	/// <summary>
	/// The component stays disabled until a destination is set. Awake also needs at least two
	/// pages, because it writes page 1's title.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		enabled = false;

		m_vInitPos = _Root.localPosition;

		for(int i = 0; i < _Pages.Length; i++)
		{
			_Pages[i].Init(_Root);
		}
		_Pages[1]._TextPageTitle.text = NetConfig.region;
	}

	/// <summary>
	/// An accepted press finishes any pending dot switch at once and freezes the root by making its
	/// current position the destination. Stopping Update means a press interrupts an eased move.
	/// </summary>
	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bOk = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);
		if(bOk)
		{
			m_bDragging = false;
			if(m_nPrevSelectedPage != m_nSelectedPage)
			{
				_Pages[m_nPrevSelectedPage].Selected = false;
				_Pages[m_nSelectedPage].Selected = true;
				m_nPrevSelectedPage = m_nSelectedPage;
			}
			m_vPrevPosition = vPos;
			m_vDestPosition = _Root.localPosition;
			enabled = false;
		}
		return bOk;
	}

	/// <summary>
	/// Only the touch that started the press moves the strip.
	/// </summary>
	public override void EvBtn(TDialog.InputData cInputData)
	{
		if(m_nTouchID == cInputData.nID)
		{
			m_vDeltaMove = cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint(m_vPrevPosition);
			m_vDeltaMove.y = 0f;
			m_vDeltaMove.z = 0f;
			// Before a drag starts, the delta is measured from the press point and then discarded,
			// so the strip stays still until the threshold is crossed. When the drag starts, the
			// reference point resets and the page scrollers are switched off.
			if(!m_bDragging)
			{
				m_bDragging = Mathf.Abs(m_vDeltaMove.x / Screen.width) > _MinPercentToStartDrag;
				if(m_bDragging)
				{
					m_vPrevPosition = cInputData.vPos;
					m_vDestPosition = _Root.localPosition;

					SetScrollsEnabled(false);
				}
				m_vDeltaMove.x = 0f;
			}
			if(m_bDragging)
			{
				Vector3 vPos = _Root.localPosition + m_vDeltaMove;
				// Root x is limited to the page range widened by _MinMaxDrag.x on both sides; for
				// example, a range of -20..0 with 3 gives -23..3.
				vPos.x = Mathf.Clamp(vPos.x, m_vMinMaxPosX.x - _MinMaxDrag.x, m_vMinMaxPosX.y + _MinMaxDrag.x);
				_Root.localPosition = vPos;
				m_vPrevPosition = cInputData.vPos;
				m_vDestPosition = vPos;
			}
		}
	}

	/// <summary>
	/// On release the target page is chosen from the last movement and Update is enabled to ease
	/// there. After a real drag, only the last EvBtn frame's delta decides the direction; a tap
	/// uses the whole press-to-release delta.
	/// </summary>
	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool result = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);
		if(result)
		{
			m_nPrevSelectedPage = m_nSelectedPage;
			if(!m_bDragging)
			{
				m_vDeltaMove = coCamera.ScreenToWorldPoint(vPos) - coCamera.ScreenToWorldPoint(m_vPrevPosition);
				// Motion that is more vertical than horizontal counts as no page change.
				if(Mathf.Abs(m_vDeltaMove.x) < Mathf.Abs(m_vDeltaMove.y))
				{
					m_vDeltaMove.x = 0f;
				}
				m_vDeltaMove.y = 0f;
				m_vDeltaMove.z = 0f;
			}

			m_bDragging = false;
			// Positive x (a rightward swipe) goes back one page, negative x goes forward one, and
			// zero picks the page nearest the current root x.
			if(m_vDeltaMove.x > 0f)
			{
				m_nSelectedPage = Mathf.Clamp(m_nSelectedPage - 1, 0, _Pages.Length - 1);
			}
			else if(m_vDeltaMove.x < 0f)
			{
				if(m_nSelectedPage + 1 < _Pages.Length)
				{
					m_nSelectedPage++;
				}
			}
			else
			{
				// The fraction of the way to the last page's x is scaled by the page span; with 3
				// pages, a root x of -12 and a bound of -20 give 2 × 0.6 = 1.2, which rounds to
				// page 1.
				m_nSelectedPage = Mathf.RoundToInt((m_nNumUnlockedPages - 1) * Mathf.Abs(_Root.localPosition.x / m_vMinMaxPosX.x));
				m_nSelectedPage = Mathf.Clamp(m_nSelectedPage, 0, _Pages.Length - 1);
			}
			m_vDeltaMove = Vector3.zero;
			// This offset brings the chosen page's root to the mover's starting x.
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;

			enabled = true;
			m_vPrevPosition = vPos;
		}
		return result;
	}

	/// <summary>
	/// Runs only while enabled. It eases the root, switches the dot once the strip is close, and on
	/// arrival snaps into place, disables itself and gives input back to the page scrollers.
	/// </summary>
	void Update()
	{
		_Root.localPosition = Vector3.Lerp(_Root.localPosition, m_vDestPosition, _BackSpeed * Time.deltaTime);

		float fDeltaDistance = (m_vDestPosition - _Root.localPosition).sqrMagnitude;
		if(m_nPrevSelectedPage != m_nSelectedPage && fDeltaDistance < _SwitchDotDistance)
		{
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;
			m_nPrevSelectedPage = m_nSelectedPage;

			// The sound plays only if the object has an audio source, pitched per page.
			if(audio)
			{
				audio.pitch = _Pages[m_nSelectedPage]._DotPitch;
				audio.Play();
			}
		}
		if(fDeltaDistance < _MinDistPosToStop)
		{
			_Root.localPosition = m_vDestPosition;
			enabled = false;
			
			SetScrollsEnabled(true);
		}
	}

	/// <summary>
	/// Jumps the strip at once so the given local x is in view: x is negated, clamped to the page
	/// range, and Update is stopped.
	/// </summary>
	public void SetFocus(Vector3 vLocalPos)
	{
		vLocalPos.y = 0f;
		vLocalPos.z = 0f;
		vLocalPos.x *= -1f;
		Vector3 vPos = _Root.localPosition;
		vPos.x = Mathf.Clamp(vLocalPos.x, m_vMinMaxPosX.x, m_vMinMaxPosX.y);
		_Root.localPosition = vPos;
		m_vDestPosition = vPos;
		enabled = false;
	}

	/// <summary>
	/// The previous page is recorded before the change so that Update moves the dot from the old
	/// page to the new one on arrival.
	/// </summary>
	public void MoveTo(int nPage)
	{
		m_nPrevSelectedPage = m_nSelectedPage;
		nPage = Mathf.Clamp(nPage, 0, _Pages.Length - 1);
		m_nSelectedPage = nPage;
		m_vDestPosition = m_vInitPos;
		m_vDeltaMove = Vector3.zero;
		m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;

		m_vPrevPosition = Vector3.zero;
		enabled = true;
	}

	/// <summary>
	/// Eased form of SetFocus; the page index and dots are left unchanged.
	/// </summary>
	public void MoveTo(Vector3 vLocalPos)
	{
		vLocalPos.y = 0f;
		vLocalPos.z = 0f;
		vLocalPos.x *= -1f;
		Vector3 vPos = _Root.localPosition;
		vPos.x = Mathf.Clamp(vLocalPos.x, m_vMinMaxPosX.x, m_vMinMaxPosX.y);

		m_vDestPosition = vPos;
		enabled = true;
	}

	/// <summary>
	/// Resets to page 0. It computes the x bounds from the last page's offset, resets every page,
	/// marks only the first dot as selected, lays the dots out, and places the root at page 0
	/// without easing.
	/// </summary>
	public void Init()
	{
		m_vDeltaMove = Vector3.zero;

		m_nNumUnlockedPages = 1;

		enabled = false;

		m_nNumUnlockedPages = 3;
		m_vMinMaxPosX.x = m_vInitPos.x - _Pages[_Pages.Length - 1].InitPos.x;
		m_vMinMaxPosX.y = m_vInitPos.x;
		
		m_nSelectedPage = 0;
		for(int i = 0; i < _Pages.Length; i++)
		{
			_Pages[i].Reset();
			_Pages[i].Selected = i == m_nSelectedPage;
		}
		
		// With three pages the dots sit at -_DotDist_for_3, 0 and +_DotDist_for_3, which writes to
		// pages up to index 2.
		switch(m_nNumUnlockedPages)
		{
		case 1:
			_Pages[0]._BtnDotSelectPage.Visible = false;
			break;
		case 2:
			_Pages[0]._DotRoot.localPosition = new Vector3(-_DotDist_for_2, 0f, 0f);
			_Pages[1]._DotRoot.localPosition = new Vector3(_DotDist_for_2, 0f, 0f);
			break;
		case 3:
			_Pages[0]._DotRoot.localPosition = new Vector3(-_DotDist_for_3, 0f, 0f);
			_Pages[1]._DotRoot.localPosition = new Vector3(0f, 0f, 0f);
			_Pages[2]._DotRoot.localPosition = new Vector3(_DotDist_for_3, 0f, 0f);
			break;
		}
		_Root.localPosition = m_vInitPos - new Vector3(_Pages[m_nSelectedPage].InitPos.x, 0, 0);
	}

	/// <summary>
	/// Commits the current page's dot first so a pending switch is not lost, then steps one page
	/// forward and lets Update ease there and move the dot.
	/// </summary>
	public void MoveToNextPage()
	{
		if(m_nSelectedPage + 1 < _Pages.Length)
		{
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;
			m_nPrevSelectedPage = m_nSelectedPage;
			m_nSelectedPage++;
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
		}
	}

	public void MoveToPrevPage()
	{
		if(m_nSelectedPage > 0)
		{
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;
			m_nPrevSelectedPage = m_nSelectedPage;
			m_nSelectedPage--;
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
		}
	}

	public void SetScrollsEnabled(bool bEnabled)
	{
		for(int i = 0; i < _Pages.Length; i++)
		{
			_Pages[i]._Scroll.ScrollEnabled = bEnabled;
		}
	}

	/// <summary>
	/// Sends a vertical scroll amount only to the visible page's scroller.
	/// </summary>
	public void MoveSelectedPage(float fDelta)
	{
		_Pages[m_nSelectedPage]._Scroll.MoveItems(fDelta);
	}

	/// <summary>
	/// Left and right move between pages and reach the base class only at either end of the strip;
	/// up and down go to the current page's scroller.
	/// </summary>
	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		if(eButton == GamePad.EGamePadButton.DPadRight)
		{
			if(m_nSelectedPage < _Pages.Length - 1)
			{
				MoveToNextPage();
			}
			else
			{
				base.EvGamePadButtonPressed(eButton, performAction);
			}
		}
		else if(eButton == GamePad.EGamePadButton.DPadLeft)
		{
			if(m_nSelectedPage > 0)
			{
				MoveToPrevPage();
			}
			else
			{
				base.EvGamePadButtonPressed(eButton, performAction);
			}
		}
		else if(eButton == GamePad.EGamePadButton.DPadUp)
		{
			_Pages[m_nSelectedPage]._Scroll.EvGamePadButtonPressed(eButton, performAction);
		}
		else if(eButton == GamePad.EGamePadButton.DPadDown)
		{
			_Pages[m_nSelectedPage]._Scroll.EvGamePadButtonPressed(eButton, performAction);
		}
		else
		{
			base.EvGamePadButtonPressed(eButton, performAction);
		}
	}
}
