using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogUpgradeShopTutorial : MonoBehaviour {
    private enum EState {
        SHOWING_WELCOME,
        WAITING_TO_BUY_SHIELD,
        UPGRADING_SHIELD,
        WAITING_TO_PRESS_CLOSE
    };

    public DialogUpgradeShop _DialogUpgradeShop; ///< This script centralizes all the dialog. */
    public GameObject _TutorialExplainTimer;
    public GameObject _TutorialWelcomeToHangar;
    public GameObject _TutorialFxPressBtn;   ///< Points the button to be pressed when closing this shop dialog. */
    public GameObject _TutorialPressToUpgrade;
    public TButton _BtnInApp;

    private bool m_bTutorialEnabled; // Set to true if the tutorial for this scene is still active.
    private int m_nShielLvl0UpgradePrice; ///< This is the price of the shield. When the tutorial is over, this price is restored. */
    private EState m_eState; ///< Stores the shop state during the tutorial. */
    private GameObject m_goTutorialFxPressUpgrade; ///< FX spawned to guide the user to the button that upgrades the shield. */
    private GameObject m_goTutorialFxPressCloseDialog; ///< FX spawned to guide the user to press the button that closes the dialog. */
    private GameObject m_goTutorialFxPressBtnBack; ///< FX spawned to guide the user to press back when upgrading the shield. */
    private DialogWeaponDetails m_COWeaponDetails; ///< Shortcut to reference the dialog that explains what a shield is. */

    ////////////////////////////////////////////////////////////////////////////////
    // PROPERTIES
    ////////////////////////////////////////////////////////////////////////////////

    public bool IsEnabled {
        get {
            return m_bTutorialEnabled;
        }
    }

    public bool Visible {
        set {
            if (value && IsEnabled) {
                _DialogUpgradeShop._BtnNext.Enabled = false;

                DialogWeaponDetails.ShowDialog(_TutorialWelcomeToHangar);
                DialogWeaponDetails._DialogInOut.SetVisible(true);

                // Every slot loses its plus and info buttons. Only slot 0 gets them back, in
                // EvDialogWeaponDetailsBtnResumePressed.
                for (int i = 0; i < _DialogUpgradeShop._ShopSlots.Length; i++) {
                    _DialogUpgradeShop._ShopSlots[i]._BtnPlus.gameObject.SetActive(false);

                    if (_DialogUpgradeShop._ShopSlots[i]._BtnInfo) {
                        _DialogUpgradeShop._ShopSlots[i]._BtnInfo.gameObject.SetActive(false);
                    }
                }

                // Needs at least two shop slots, or this index is out of range.
                _DialogUpgradeShop._ShopSlots[1].InitEquip(0);
                _DialogUpgradeShop._ShopSlots[1]._TextPriceOn.gameObject.SetActive(false);
                _DialogUpgradeShop._ShopSlots[1]._BtnPlus.gameObject.SetActive(false);
            }
        }
    }

    DialogWeaponDetails DialogWeaponDetails {
        get {
            // Unity's bool check treats a destroyed dialog as missing, so the lookup runs again
            // after a reload.
            if (!m_COWeaponDetails) {
                m_COWeaponDetails = TSingleton<DialogManager>.singleton.GetDialog("DialogWeaponDetails") as DialogWeaponDetails;
            }

            return (m_COWeaponDetails);
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    // CODE
    ////////////////////////////////////////////////////////////////////////////////

    void Awake() {
        // Enable the tutorial if it is still pending.
        m_bTutorialEnabled = (SaveGame.ShowTutorial == 1);

        if (m_bTutorialEnabled) {
            RegisterEvents();
        }
    }

    void OnDestroy() {
        UnregisterEvents();
    }

    void RegisterEvents() {
        // Removing the handlers first keeps them from being added twice if this runs again.
        // Removing a handler that was never added does nothing.
        UnregisterEvents();

        DialogUpgradeShop.EventBtnClosePressed += EvBtnCloseDialogPressed;
        DialogUpgradeShop.EventBtnPlusShieldPressed += EvBtnPlusShieldPressed;
        DialogUpgradeShop.EventBoughtUpgrade += EvBoughtUpgrade;
        DialogUpgradeShop.EventShowWeaponDetails += EvShowWeaponDetails;
        UpgradeManager.EventShieldCompleted += EvShieldCompleted;
        TutorialDialogTimer.EventBtnSpeedUpPressed += EvShieldCompleted;
        TutorialDialogTimer.EventCounterFinished += EvShieldCompleted;
        DialogWeaponDetails.EventBtnResumePressed += EvDialogWeaponDetailsBtnResumePressed;
    }

    void UnregisterEvents() {
        DialogUpgradeShop.EventBtnClosePressed -= EvBtnCloseDialogPressed;
        DialogUpgradeShop.EventBtnPlusShieldPressed -= EvBtnPlusShieldPressed;
        DialogUpgradeShop.EventBoughtUpgrade -= EvBoughtUpgrade;
        DialogUpgradeShop.EventShowWeaponDetails -= EvShowWeaponDetails;
        UpgradeManager.EventShieldCompleted -= EvShieldCompleted;
        TutorialDialogTimer.EventBtnSpeedUpPressed -= EvShieldCompleted;
        TutorialDialogTimer.EventCounterFinished -= EvShieldCompleted;
        DialogWeaponDetails.EventBtnResumePressed -= EvDialogWeaponDetailsBtnResumePressed;
    }

    void EvBtnCloseDialogPressed() {
        // Init must have run while the tutorial was enabled. Otherwise the saved price is still
        // its default and that is what gets written back.
        m_bTutorialEnabled = false;

        // Restore the original price.
        _DialogUpgradeShop._ShopSlots[0]._EquipmentPrice[0] = m_nShielLvl0UpgradePrice;
    }

    void EvShieldCompleted() {
        // Three events lead here: the shield finishing, the speed-up button and the timer counter.
        // Unsubscribing from all of them means only the first one runs this, so the close-button
        // FX is created once.
        UpgradeManager.EventShieldCompleted -= EvShieldCompleted;
        TutorialDialogTimer.EventBtnSpeedUpPressed -= EvShieldCompleted;
        TutorialDialogTimer.EventCounterFinished -= EvShieldCompleted;
        // Focus the back button.
        if (_TutorialFxPressBtn) {
            m_goTutorialFxPressCloseDialog = Instantiate(_TutorialFxPressBtn, DialogWeaponDetails.BtnResumeTransform.position, _TutorialFxPressBtn.transform.rotation) as GameObject;
            // Parenting to the resume button makes the FX follow it.
            m_goTutorialFxPressCloseDialog.transform.parent = DialogWeaponDetails.BtnResumeTransform;
        }
        DialogWeaponDetails.BtnResumeVisible = true;

        m_eState = EState.WAITING_TO_PRESS_CLOSE;
    }

    void EvBtnPlusShieldPressed() {
        // Destroy FX
        SaveGame.ShowTutorial = 0;
        Destroy(m_goTutorialFxPressUpgrade);

        m_eState = EState.WAITING_TO_PRESS_CLOSE;
        // Wait 1 frame to reduce the risk of enabling this dialog & TouchScreenKeyboards on the same cycle.
        StartCoroutine(DelayedEvDialogWeaponDetailsBtnResumePressed());
    }

    void EvBoughtUpgrade() {
        if (_DialogUpgradeShop._BtnNext.Enabled) {
            if (!_DialogUpgradeShop.CanBuyUpgrade(SaveGame.CurrentNumCollectedStars)) {
            }
        }
    }

    void EvShowWeaponDetails(bool bVisible) {
    }

    IEnumerator DelayedEvDialogWeaponDetailsBtnResumePressed() {
        // Yielding null postpones the handler to the next frame.
        yield return null;
        EvDialogWeaponDetailsBtnResumePressed();
    }

    /** The dialog shown is this one when the user is upgrading the shield: DialogUpgradeShopShieldAnimating
      * and it has to show the back button, like if the dialog had finished working.
      */
    void EvDialogWeaponDetailsBtnResumePressed() {
        // Once the shield has a level, the state is forced to WAITING_TO_PRESS_CLOSE. This makes
        // the branch below take the close path, not the welcome path.
        if (SaveGame.UpgradeLevelShield > 0) {
            _DialogUpgradeShop._ShopSlots[0]._BtnPlus.gameObject.SetActive(true);
            if (_DialogUpgradeShop._ShopSlots[0]._BtnInfo) {
                _DialogUpgradeShop._ShopSlots[0]._BtnInfo.gameObject.SetActive(true);
            }

            m_eState = EState.WAITING_TO_PRESS_CLOSE;

            // The dialog doesn't hide the 'plus' button. We disable the tutorial and continue with the normal behaviour from here.
            SaveGame.ShowTutorial = 0;
        }

        // SHOWING_WELCOME is the enum's default value, so the first resume press after the welcome
        // lands here.
        if (m_eState == EState.SHOWING_WELCOME) {
            // Disable blocking inputs for the shield button.
            List<TDialogComponent> coList = new List<TDialogComponent>(_DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedLeft);
            // Both lists must be non-empty, or RemoveAt throws. Left loses its first entry and
            // right loses its last.
            coList.RemoveAt(0);
            _DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedLeft = coList.ToArray();
            coList = new List<TDialogComponent>(_DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedRight);
            coList.RemoveAt(coList.Count - 1);
            _DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedRight = coList.ToArray();

            // Focus the shield upgrade button.
            m_eState = EState.WAITING_TO_BUY_SHIELD;
            _DialogUpgradeShop._ShopSlots[0]._BtnPlus.gameObject.SetActive(true);
            if (_DialogUpgradeShop._ShopSlots[0]._BtnInfo) {
                _DialogUpgradeShop._ShopSlots[0]._BtnInfo.gameObject.SetActive(true);
            }
            if (_TutorialPressToUpgrade) {
                // The prefab's own position is added to the button's position, so it works as an
                // offset from the button.
                m_goTutorialFxPressUpgrade = Instantiate(_TutorialPressToUpgrade, _DialogUpgradeShop._ShopSlots[0]._BtnPlus.transform.position + _TutorialPressToUpgrade.transform.position, _TutorialPressToUpgrade.transform.rotation) as GameObject;
            }
            _DialogUpgradeShop.SetGamePadSetFocus(_DialogUpgradeShop._ShopSlots[0]._BtnPlus);
        } else {
            _BtnInApp.Visible = false;
            // Enable the back button
            _DialogUpgradeShop._BtnNext.Enabled = true;

            // Allow blocking inputs for the shield button.
            List<TDialogComponent> coList = new List<TDialogComponent>(_DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedLeft);
            // _BtnNext goes first in the left list but second-to-last in the right list, because
            // Insert at Count - 1 puts it before the current last entry. With an empty right list
            // the index is -1 and Insert throws.
            coList.Insert(0, _DialogUpgradeShop._BtnNext);
            _DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedLeft = coList.ToArray();
            coList = new List<TDialogComponent>(_DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedRight);
            coList.Insert(coList.Count - 1, _DialogUpgradeShop._BtnNext);
            _DialogUpgradeShop._ShopSlots[0]._BtnPlus._PadData._OnPressedRight = coList.ToArray();

            // When no further upgrade can be bought, the close-dialog FX is stopped.
            if (!_DialogUpgradeShop.CanBuyUpgrade(SaveGame.CurrentNumCollectedStars)) {
                DisableFx(m_goTutorialFxPressCloseDialog);
            }
            _DialogUpgradeShop.SetGamePadSetFocus(_DialogUpgradeShop._BtnNext);
        }
    }

    public void Init() {
        if (IsEnabled) {
            // Limit the shield price to the stars the user owns.
            m_nShielLvl0UpgradePrice = _DialogUpgradeShop._ShopSlots[0]._EquipmentPrice[0];
            // Example: with a price of 50, 30 stars make the price 30 and 80 stars keep it at 50.
            // A negative star count gives 0. EvBtnCloseDialogPressed restores the saved value.
            _DialogUpgradeShop._ShopSlots[0]._EquipmentPrice[0] = Mathf.Clamp(SaveGame.CurrentNumCollectedStars, 0, m_nShielLvl0UpgradePrice);
            _BtnInApp.Visible = false;
        }
    }

    public void DisableFx(GameObject goFx) {
        // Null or destroyed objects are ignored. Particle systems are stopped with their children,
        // which lets them fade out. An object without particles is destroyed at once.
        if (goFx) {
            ParticleSystem[] coParticleArrays = goFx.GetComponentsInChildren<ParticleSystem>();
            if (coParticleArrays.Length > 0) {
                for (int i = 0; i < coParticleArrays.Length; i++) {
                    coParticleArrays[i].Stop(true);
                }
            } else {
                Destroy(goFx);
            }
        }
    }
}
