using UnityEngine;

/** Shows a dialog with information about a weapon:
  *
  *   - A visual representation of the weapon.
  *   - A commentary about the weapon.
  *   - The price of the weapon.
  */
public class DialogWeaponDetails : TDialog {
    public TButton _BtnResume; //< Closes the dialog and resumes the game. */
    public TButton _BtnYes; ///< Closes the dialog with a yes answer. */
    public TButton _BtnNo; ///< Closes the dialog with a no answer. */
    public Transform _Root; ///< The location of the model to instantiate. */
    public GameObject _TextConfirm; ///< Shows "are you sure" question in this dialog. */
    public GameObject _TextCantBuy; ///< Shown when the user can't afford a new upgrade. */
    public TextMesh _TextPrice; ///< Shows the price of the upgrade. */

    #region Events
    public static event System.Action EventBtnResumePressed;
    public static event System.Action<string> EventBtnYesPressed;
    public static event System.Action EventBtnNoPressed;
    public static event System.Action EventEndHiding;
    #endregion

    GameObject m_GOWeaponDetails; ///< The instantiated model. */
    string m_strWeaponName; ///< The name of the weapon sent with @ShowDialog. */

    public bool BtnResumeVisible {
        set {
            _BtnResume.Visible = value;
        }
    }

    public Transform BtnResumeTransform {
        get {
            return (_BtnResume.transform);
        }
    }

    #region General
    public void ShowDialog(GameObject _PrefabData) {
        // Remove the old weapon from the scene.
        if (m_GOWeaponDetails) {
            (_DialogInOut as DialogFadeInOut).RemoveGameObject(m_GOWeaponDetails);
            Object.Destroy(m_GOWeaponDetails);
        }

        // Draw a new one.
        if (_PrefabData) {
            m_GOWeaponDetails = Instantiate(_PrefabData, _Root.position + _PrefabData.transform.position, Quaternion.identity) as GameObject;
            m_GOWeaponDetails.transform.parent = _Root;
            (_DialogInOut as DialogFadeInOut).AddGameObject(m_GOWeaponDetails);
            TSingleton<DialogManager>.singleton.ShowDialog(name);
        }
        _BtnResume.Visible = true;
        _BtnNo.Visible = false;
        _BtnYes.Visible = false;
        m_strWeaponName = string.Empty;

        SetGamePadSetFocus(_BtnResume);
    }

    public void ShowDialog(GameObject _PrefabData, ShopSlot coShopSlot, bool bCanBuy, int nPrice) {
        // Remove the old weapon from the scene.
        if (m_GOWeaponDetails) {
            (_DialogInOut as DialogFadeInOut).RemoveGameObject(m_GOWeaponDetails);
            Object.Destroy(m_GOWeaponDetails);
        }

        // Draw a new one.
        if (_PrefabData) {
            m_GOWeaponDetails = Instantiate(_PrefabData, _Root.position + _PrefabData.transform.position, Quaternion.identity) as GameObject;
            m_GOWeaponDetails.transform.parent = _Root;
            (_DialogInOut as DialogFadeInOut).AddGameObject(m_GOWeaponDetails);
            TSingleton<DialogManager>.singleton.ShowDialog(name);
        }
        _BtnResume.Visible = false;
        _BtnNo.Visible = true;
        _BtnYes.Visible = true;
        _BtnYes.Enabled = bCanBuy;
        _TextCantBuy.SetActive(!bCanBuy);
        _TextConfirm.SetActive(bCanBuy);
        _TextPrice.text = nPrice.ToString();

        if (!bCanBuy) {
            gameObject.GetComponent<BlinkGameObject>().Start();
        }

        m_strWeaponName = coShopSlot._UpgradeName;

        SetGamePadSetFocus(_BtnNo);
    }

    public void HideDialog() {
        Visible = false;
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
        switch (coDialogComponent.name) {
            case "BtnResume":
                EvBtnResumePressed();
                break;
            case "BtnYes":
                EvBtnYesPressed();
                break;
            case "BtnNo":
                EvBtnNoPressed();
                break;
        }
    }

    public override void EvKeyESCPressed() {
        if (_BtnNo.Visible) {
            EvBtnNoPressed();
        } else {
            EvBtnResumePressed();
        }
    }
    #endregion

    #region CallBacks
    void EvBtnResumePressed() {
        if (EventBtnResumePressed != null) {
            EventBtnResumePressed();
        }
        Visible = false;
    }

    void EvBtnYesPressed() {
        if (EventBtnYesPressed != null) {
            EventBtnYesPressed(m_strWeaponName);
        }
        Visible = false;
    }

    void EvBtnNoPressed() {
        gameObject.GetComponent<BlinkGameObject>().Stop();
        if (EventBtnNoPressed != null) {
            EventBtnNoPressed();
        }
        Visible = false;
    }

    /** Removes the weapon if will be shown again. */
    public override void EvEndHiding() {
        if (m_GOWeaponDetails) {
            (_DialogInOut as DialogFadeInOut).RemoveGameObject(m_GOWeaponDetails);
            Object.Destroy(m_GOWeaponDetails);
            m_GOWeaponDetails = null;
        }
        base.EvEndHiding();

        if (EventEndHiding != null) {
            EventEndHiding();
        }
    }
    #endregion
}
