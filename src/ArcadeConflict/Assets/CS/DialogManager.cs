/*
 * Keeps a registry of dialogs keyed by name, tracks which dialogs are open and which one has
 * focus, and routes show, hide and input requests to them. Awake instantiates the dialog prefabs
 * under this object and registers each one. ShowDialog, SetFocusOn and EvDialogEndHiding together
 * keep the opened list ordered so that its last entry is the focused dialog, and a modal focused
 * dialog stays on top. Key and gamepad events go only to the focused dialog, and a mouse press
 * picks a new focus by raycasting on the dialog layer. When _SortDialogs is set, the opened order
 * becomes depth along the camera axis, so later entries draw in front.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogManager : TSingleton<DialogManager>
{
	public Camera _Camera;
	public Camera _Camera3D;
	/// <summary>
	/// This is a layer index, not a mask; it becomes the raycast mask 1 &lt;&lt; _DialogLayer, so
	/// the default 8 gives 256.
	/// </summary>
	public int _DialogLayer = 8;
	/// <summary>
	/// When true, every focus change and every non-modal show under a modal dialog rewrites the z
	/// of the opened dialogs to match their list order.
	/// </summary>
	public bool _SortDialogs = false;
	public GameObject[] _DialogPrefab;
	
	/// <summary>
	/// Raised after every show of a registered dialog, whether it got focus or was slotted under a
	/// modal one.
	/// </summary>
	public static System.Action<TDialog> EventDialogOpened;

	public AudioSource _DefaultAudioSource;	
	public AudioClip _DefaultSfxOnPressedBack;
	public AudioClip _DefaultSfxOnTouchDown;
	public AudioClip _DefaultSfxOnTouchUp;
	public AudioClip _DefaultSfxOnTouchClick;
	public AudioClip _DefaultSfxOnSwitchGamePadFocus;
	public Vector2 _DefaultMinMaxPitch = Vector2.one;
	
	private Dictionary<string, TDialog> m_vDialogs = new Dictionary<string, TDialog>();	// Collection of all dialogs is scene
	private TDialog m_coFocusDialog;							// Current focused dialog
	private List<TDialog> m_vOpenedDialogs = new List<TDialog>();	// Opened dialogs; the last one has focus and is sorted on top.
	private GameObject[] m_tDialogPrefab;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Only the surviving singleton instance builds dialogs; a duplicate returns here before
		// instantiating anything.
		if (this != singleton)
			return;
		
		Transform coParent = transform;
		m_tDialogPrefab = _DialogPrefab;
		for (int i = 0; i < m_tDialogPrefab.Length; i++)
		{
			// Each prefab is instantiated, parented here, and keeps the prefab's local position as
			// its offset from the manager.
			TDialog coNewDialog = ((GameObject)Instantiate(m_tDialogPrefab[i])).GetComponent<TDialog>();
			coNewDialog.transform.parent = coParent;
			coNewDialog.transform.localPosition = m_tDialogPrefab[i].transform.localPosition;
			
			// Remove (Clone)
			coNewDialog.name = m_tDialogPrefab[i].name;
			
			// Registration uses the renamed object, so dictionary keys match the prefab names that
			// callers pass to ShowDialog.
			AddDialog(coNewDialog);
			
			if (coNewDialog.gameObject.activeSelf)
			{
				// A dialog counts as already open if it starts active and either has no
				// DialogInOut or has one that does not hide it on awake or start.
				if(!coNewDialog._DialogInOut ||
					(coNewDialog._DialogInOut != null && !coNewDialog._DialogInOut.HideOnAwakeOrStart))
				{
					m_vOpenedDialogs.Add(coNewDialog);
				}
			}
		}
		
		// The first such dialog gets focus directly, without EvGotFocus being called on it.
		if (m_vOpenedDialogs.Count > 0)
			m_coFocusDialog = m_vOpenedDialogs[0];
	}
	
	public int NumOpenedDialogs
	{
		get { return m_vOpenedDialogs.Count; }
	}
	
	public int NumDialogs
	{
		get { return m_vDialogs.Count; }
	}
	
	/// <summary>
	/// Throws for an unknown name; GetDialog returns null instead.
	/// </summary>
	public TDialog this[string name]
	{
		get	{ return m_vDialogs[name]; }
	}
	
	public void AddDialog(TDialog coNewDialog)
	{
		// Add only if this dialog is not already in collection.
		if (!m_vDialogs.ContainsKey(coNewDialog.name))
		{
			m_vDialogs.Add(coNewDialog.name, coNewDialog);		
			
			// These hooks let the manager drop the dialog from the opened list once its hide
			// finishes, and from the registry when it is destroyed.
			coNewDialog.EvDialogEndHiding += EvDialogEndHiding;
			coNewDialog.EvDialogDestroyed += RemoveDialog;
		}
	}
	
	public void RemoveDialog(string strDialogName)
	{
		// Check if exist -> remove this dialog from collection.
		if (m_vDialogs.ContainsKey(strDialogName))
		{
			// Only the registry entry is removed; the opened list and the focus are left as they
			// are.
			m_vDialogs.Remove(strDialogName);		
		}
	}
	
	public void ShowDialogAt(string strDialogName, Vector3 vPos)
	{
		if (m_vDialogs.ContainsKey(strDialogName))
		{
			// The position is set before showing, so when sorting is on only its z is later
			// overwritten.
			m_vDialogs[strDialogName].transform.position = vPos;
			ShowDialog(strDialogName);
		}
	}
	

	public void ShowDialog(string strDialogName)
	{
		if (m_vDialogs.ContainsKey(strDialogName))
		{
			// If no focused dialog or current dialog (focused) is NOT modal or current dialog must get focus because is modal.
			if (m_coFocusDialog == null || !m_coFocusDialog.IsModal || m_vDialogs[strDialogName]._IsModal)
			{
				// Showing an already opened dialog does not add it twice; SetFocusOn then moves it
				// to the end.
				if (!m_vOpenedDialogs.Contains(m_vDialogs[strDialogName]))
				{
					m_vOpenedDialogs.Add(m_vDialogs[strDialogName]);
				}
				
				SetFocusOn(m_vDialogs[strDialogName]);
				m_vDialogs[strDialogName].Visible = true;
						
			} 
			
			else {

				// if it is in the list -> remove from the list
				if (m_vOpenedDialogs.Contains(m_vDialogs[strDialogName]))
				{
					m_vOpenedDialogs.Remove(m_vDialogs[strDialogName]);
				}

				// The dialog goes just below the last entry, so the modal focused dialog stays on
				// top. Example: opened [A, M] with M modal; showing B gives [A, B, M].
				m_vOpenedDialogs.Insert(m_vOpenedDialogs.Count - 1, m_vDialogs[strDialogName]);

				if (_SortDialogs)
				{
					SimpleDialogSortZPlus();
				}
				
				m_vDialogs[strDialogName].Visible = true;
				
			}
			
			if (EventDialogOpened != null)
			{
				EventDialogOpened(m_vDialogs[strDialogName]);
			}
		}
	}

	public void HideDialog(string strDialogName)
	{
		if (m_vDialogs.ContainsKey(strDialogName))
		{
			// This only starts hiding; the dialog leaves the opened list later, when it raises
			// EvDialogEndHiding.
			m_vDialogs[strDialogName].Visible = false;
		}
	}
	
	public bool IsDialogVisible(string strDialogName)
	{
		if (m_vDialogs.ContainsKey(strDialogName))
		{
			return m_vDialogs[strDialogName].Visible;
		}
		
		return false;
	}
	
	public bool HasFocus(string strDialogName)
	{
		if (m_coFocusDialog != null && m_coFocusDialog.name == strDialogName)
			return true;
		else
			return false;
	}

	public void EvKeyBackPressed()
	{
		// Input reaches the focused dialog only while it reports IsActive, so nothing is forwarded
		// while it is still moving in or out.
		if (m_coFocusDialog && m_coFocusDialog.IsActive)
			m_coFocusDialog.EvKeyESCPressed();
	}
	
	public void PlayDefaultSfxBtnBackPressed()
	{
		if (_DefaultAudioSource != null && _DefaultSfxOnPressedBack != null)
		{
			_DefaultAudioSource.PlayOneShot(_DefaultSfxOnPressedBack);
		}
	}
	
	public void PlayDefaultSfxBtnPressedDown()
	{
		if (_DefaultAudioSource != null && _DefaultSfxOnTouchDown != null)
		{
			_DefaultAudioSource.PlayOneShot(_DefaultSfxOnTouchDown);
		}
	}

	public void EvKeyNextPressed()
	{
		if (m_coFocusDialog && m_coFocusDialog.IsActive)
			m_coFocusDialog.EvKeyNextPressed();
	}

	public void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		if (m_coFocusDialog && m_coFocusDialog.IsActive)
			m_coFocusDialog.EvGamePadButtonPressed(eButton, nGamePadId);
	}

	public void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		if (m_coFocusDialog && m_coFocusDialog.IsActive)
			m_coFocusDialog.EvGamePadButtonReleased(eButton, nGamePadId);
	}

	public void EvGamePadAnalogButtonUpdated(GamePad.EGamePadButton eButton, float fValue, int nGamePadId)
	{
		if (m_coFocusDialog && m_coFocusDialog.IsActive)
			m_coFocusDialog.EvGamePadAnalogButtonUpdated(eButton, fValue, nGamePadId);
	}
	
	public void EvDialogEndHiding(string strDialogName)
	{
		// Remove from list of opened dialogs
		m_vOpenedDialogs.Remove(m_vDialogs[strDialogName]);
		
		// If current dialog doesn't exist or we are disabling current dialog -> set some other visible dialog
		if (m_coFocusDialog != null && m_vDialogs[strDialogName] == m_coFocusDialog)
		{
			// Focus is cleared first, so SetFocusOn does not call EvLostFocus on the dialog that
			// just finished hiding; the last remaining opened dialog becomes the new focus.
			m_coFocusDialog = null;
			
			if (m_vOpenedDialogs.Count > 0)
			{
				SetFocusOn(m_vOpenedDialogs[m_vOpenedDialogs.Count - 1]);
			}
		}
	}
	
	// Return true if some dialog get focus
	public bool EvMouseButtonDown(int nID, Vector3 vPos)
	{
		// A modal focused dialog captures every press without a raycast.
		if (m_coFocusDialog && m_coFocusDialog.IsModal)
		{
			// If focused dialog is not transparent, call EVent on dialog and return AcceptFocus = true
			if (!m_coFocusDialog._IsTransparent)
			{
				m_coFocusDialog.EvMouseButtonDown(nID, vPos, _Camera);
				return true;
			}
			
			// A transparent dialog passes on its own result, so the press falls through when the
			// dialog returns false.
			return m_coFocusDialog.EvMouseButtonDown(nID, vPos, _Camera);
		} else {
			// Get new object which is clicked
			Ray ray = _Camera.ScreenPointToRay(GameInput.GetPosition(nID));
			RaycastHit hit;
			// Only colliders on the dialog layer are tested, at unlimited distance.
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << _DialogLayer))
			{
				TDialog coDialog = hit.transform.GetComponent<TDialog>();
				
				// If the hit dialog is not fully shown, it is ignored and the press is reported as
				// not taken.
				if (coDialog && coDialog.IsActive)
				{
					SetFocusOn(coDialog);
					
					// If focused dialog is not transparent, call EVent on dialog and return AcceptFocus = true
					if (!m_coFocusDialog._IsTransparent)
					{
						m_coFocusDialog.EvMouseButtonDown(nID, vPos, _Camera);
						return true;
					}
					
					return m_coFocusDialog.EvMouseButtonDown(nID, vPos, _Camera);
				}
				else
					return false;
				
				
			}
			else
				return false;
		}
	}
	
	public bool EvMouseButtonUp(int nID, Vector3 vPos, bool bClicked)
	{
		// Release and drag go to the focused dialog without an IsActive check; a click is
		// delivered before the release.
		if (m_coFocusDialog)
		{
			if (bClicked)
				m_coFocusDialog.EvMouseClick(nID, vPos, _Camera);

			m_coFocusDialog.EvMouseButtonUp(nID, vPos, _Camera);
			
			return true;
		}
		
		return false;
	}
	
	public bool EvMouseButton(int nID, Vector3 vPos)
	{
		if (m_coFocusDialog)
		{	
			m_coFocusDialog.EvMouseButton(nID, vPos, _Camera);
			return true;
		}
		
		return false;	
	}

	public void SetFocusOn(TDialog coDialog)
	{
		// Calling this with the dialog that already has focus does nothing, so focus events do not
		// repeat.
		if (m_coFocusDialog != coDialog)
		{
			// If some dialog is focused, run LostFocus method
			if (m_coFocusDialog)
				m_coFocusDialog.EvLostFocus();

			// Set new focused dialog
			m_coFocusDialog = coDialog;
			
			// If is new dialog at list, run GetFocus method
			if (m_coFocusDialog)
			{
				m_coFocusDialog.EvGotFocus();

				// Set dialog on last position
				if (m_vOpenedDialogs[m_vOpenedDialogs.Count - 1] != m_coFocusDialog)
				{
					m_vOpenedDialogs.Remove(m_coFocusDialog);
					m_vOpenedDialogs.Add(m_coFocusDialog);
				}

				// Sort dialogs
				if (_SortDialogs && m_vOpenedDialogs.Count > 1)
				{
					SimpleDialogSortZPlus();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Spreads the opened dialogs along the camera's forward axis, changing only z. With near 0,
	/// far 100 and 3 dialogs, step is 20, and indices 0, 1 and 2 land at 80, 60 and 40 units times
	/// forward.z from the camera. The last entry, the focused one, is therefore nearest and drawn
	/// in front.
	/// </summary>
	void SimpleDialogSortZPlus()
	{
		float step = (_Camera.farClipPlane - _Camera.nearClipPlane) / (m_vOpenedDialogs.Count + 2);
		
		Vector3 worldCoord;
		Vector3 camPos = _Camera.transform.position;
		for (int i = 0; i < m_vOpenedDialogs.Count; i++)
		{

			worldCoord = m_vOpenedDialogs[i].transform.position;
			worldCoord.z = (_Camera.transform.forward * (_Camera.farClipPlane - (i + 2) * step)).z + camPos.z;
			m_vOpenedDialogs[i].transform.position = worldCoord;
			
		}
		
		
	}
	
	/// <summary>
	/// Uses the same spacing as SimpleDialogSortZPlus, but projects each dialog to the screen,
	/// rebuilds the point at zero depth and pushes it along the full forward vector, so it keeps
	/// its screen position while its distance changes.
	/// </summary>
	void DialogSort()
	{
		float step = (_Camera.farClipPlane - _Camera.nearClipPlane) / (m_vOpenedDialogs.Count + 2);
		
		Vector3 worldCoord;
		for (int i = 0; i < m_vOpenedDialogs.Count; i++)
		{
			worldCoord = _Camera.WorldToScreenPoint(m_vOpenedDialogs[i].transform.position);
			worldCoord.z = 0.0f;
			worldCoord = _Camera.ScreenToWorldPoint(worldCoord);
			worldCoord += _Camera.transform.forward * (_Camera.farClipPlane - (i + 2) * step);
			m_vOpenedDialogs[i].transform.position = worldCoord;
			
		}
		
		
	}
	
	/// <summary>
	/// This lookup returns null for an unknown name instead of throwing like the indexer.
	/// </summary>
	public TDialog GetDialog(string strDialogName)
	{
		if (m_vDialogs.ContainsKey(strDialogName))	
		{
			return m_vDialogs[strDialogName];
		}
		
		return null;
	}
}
