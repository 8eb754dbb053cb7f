/*
 * Leaderboard entry whose label is a localized prefix followed by NetConfig.region, rebuilt
 * whenever a new language is loaded.
 */
using UnityEngine;

// Country
public class BtnSelectLeaderboardLocal : BtnSelectLeaderboard
{
    // Methods.

    protected override void Start()
    {
        base.Start();
        _Name.text = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_056") + " " + NetConfig.region;
        LocalizationManager.EventNewLanguageLoaded += EvLanguageChanged;
    }

    private void OnDestroy()
    {
        // Removing the handler here keeps the static event from calling into a destroyed object.
        LocalizationManager.EventNewLanguageLoaded -= EvLanguageChanged;
    }

    private void EvLanguageChanged(LocalizationManager.ELanguageID eLanguageChanged)
    {
        _Name.text = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_056") + " " + NetConfig.region;
    }
}
