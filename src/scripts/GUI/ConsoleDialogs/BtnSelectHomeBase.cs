/*
 * Menu entry for the home base in stage selection. It is always playable and shows the saved count
 * of collected stars, with a star icon placed just right of that number. Init and Refresh both
 * rebuild the star text and move the icon from SaveGame. SetSelected drives the stage icon, the
 * text and icon tint, the A button prompt and the tutorial hints. Pressing the pad button down
 * hides the new-item marker and both tutorial hints.
 */
using UnityEngine;

public class BtnSelectHomeBase : BtnSelectStage
{
    public StageIconHomeBase _StageIcon;

    public TextMesh _TextCurrentNumStarts;
    public Transform _IconStar;
    public float _StarOffset = 10.0f;

    public GameObject _TutFxPressBtnX;
    public GameObject _TutFxPressBtnA;

    public override bool IsPlayable
    {
        get 
        {
            // There is no unlock condition here: the home base is reported playable in every
            // state.
            return true;
        }
    }

    public bool IconNewItemAvailableVisible
    {
        set 
        {
            _StageIcon.IconNewItemAvailableVisible = value;
        }
    }

    public override Vector3 LocalPosition
    {
        get { return _StageIcon.transform.localPosition; }
    }

    public override void Init(int nStageNr, DialogSelectStageConsole coDialog)
    {
        _StageIcon.Init(null);

        m_nStageNr = nStageNr;
        _Name.text = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_019");  // HomeBase

        _TextCurrentNumStarts.text = SaveGame.CurrentNumCollectedStars.ToString();
        // The icon's x is the rendered width of the star text plus _StarOffset, so it sits right
        // of the digits; e.g. text 24 units wide with the default offset of 10 puts the icon at x
        // = 34, while y and z stay as they were.
        _IconStar.localPosition = new Vector3(_TextCurrentNumStarts.renderer.bounds.size.x + _StarOffset,
                                              _IconStar.localPosition.y,
                                              _IconStar.localPosition.z);

        SetSelected(false);
    }

    public override void Refresh()
    {
        // Call this after the star count changes, since Init sets the text only once; the icon is
        // moved again because the text width can grow, e.g. from 9 to 10 stars.
        _TextCurrentNumStarts.text = SaveGame.CurrentNumCollectedStars.ToString();
        _IconStar.localPosition = new Vector3(_TextCurrentNumStarts.renderer.bounds.size.x + _StarOffset,
                                              _IconStar.localPosition.y,
                                              _IconStar.localPosition.z);
    }

    public override void InitStatus(DialogSelectStageConsole coDialog)
    {
        base.InitStatus(coDialog);
        _StageIcon.InitState(null);
    }

    // Overriden inherited members.

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        if (_StageIcon != null)
        {
            // Reads m_bIsSelected, which base.SetSelected has just stored.
            _StageIcon.Selected = m_bIsSelected;
        }

        _TextCurrentNumStarts.color = (m_bIsSelected ? _ColorSelected : _ColorNotSelected);
        _IconStar.renderer.material.color = (m_bIsSelected ? _ColorSelected : _ColorNotSelected);

        if (bSelected)
        {
            _BtnA.Visible = true;
            _BtnA._Text.text = TSingleton<LocalizationManager>.singleton.GetText("ID_CONSOLE_TUTORIAL_SELECT");
            _BtnX.Visible = false;

            // Re-aligns the button prompts after the A text and X visibility have changed.
            _AlignConsoleButtons.Align();
        }

        // Tutorial visibility.
        _TutFxPressBtnX.SetActive(!bSelected && PlayerPrefsWrapper.GetInt("TutHangar", 1) == 1);
        // With the TutHangar pref at 1 (also its value when unset), the A hint shows while
        // selected and the X hint while not; any other value hides both.
        _TutFxPressBtnA.SetActive(bSelected && PlayerPrefsWrapper.GetInt("TutHangar", 1) == 1);
    }

    public override void EvGamePadBtnDown(System.Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadBtnDown(performAction);
        // The marker and both hints stay hidden until SetSelected runs again.
        _StageIcon.IconNewItemAvailableVisible = false;

        // Tutorial visibility.
        _TutFxPressBtnX.SetActive(false);
        _TutFxPressBtnA.SetActive(false);
    }
}
