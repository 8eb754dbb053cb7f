/*
 * Shows or hides the statistics root object when the loading screen is set up.
 */
using UnityEngine;

public class LoadingScreenStatistics : MonoBehaviour
{
	public DialogFadeInOut		_FadeInOut;
    public GameObject           _StatisticsRoot;

    public void Init(bool bStatisticsRootActive, bool bTextLoadingActive)
    {
        _StatisticsRoot.SetActive(bStatisticsRootActive);
    }
}
