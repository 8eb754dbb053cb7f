/*
 * Shows the stage's point total as a static stat: Init stores it as ExtraPoints and writes it
 * formatted, so nothing animates.
 */
using UnityEngine;

public class StageSummaryStatAnimBaseScore : StageSummaryStatAnim
{
	public TextMesh			_TextBaseScore;

	// Init (overriden) -----------------------------------------
	public override void Init ()
	{
		base.Init();
		m_nExtraPoints = Stage.singleton.Points;
		_TextBaseScore.text = Util.FormatScore(m_nExtraPoints);
	}
	// StartAnim (overriden) -------------------------------------
	public override void StartAnim (System.Action eventCompleted)
	{
		base.StartAnim(eventCompleted);
		// The callback registered by the base call fires at once.
		FireEventAnimCompleted();
	}
}
