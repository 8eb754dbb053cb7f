/*
 * Builds a credits dialog by hand, kept inactive while its fields are set, and checks that it
 * starts hidden. It then shows the dialog and checks the scroll's height after 1 s, about 2 at 2
 * units a second. It checks again at 1.8 s, when the scroll has passed its 3-unit end and is
 * expected back near the bottom.
 */
using UnityEngine;
using Xunit;

// J28: the credits scroll up and start again past their end.
public class CreditsTests
{
	public CreditsTests()
	{
		TestRun.Reset();
	}

	// J28
	[Fact]
	public void TheCreditsScrollUpAndStartAgainPastTheirEnd()
	{
		GameObject go = new GameObject("DialogCredits");
		go.SetActive(false);
		DialogCredits coDialog = go.AddComponent<DialogCredits>();
		coDialog._Components = new TDialogComponent[0];
		coDialog._Scroll = new GameObject("Scroll");
		coDialog._ScrollSpeed = 2.0f;
		coDialog._MaxPosY = 3.0f;
		go.SetActive(true);
		Engine.Step(0.1f);
		Assert.False(coDialog.Visible);

		coDialog.Visible = true;
		Engine.Run(1.0f, 0.1f);
		Assert.InRange(coDialog._Scroll.transform.position.y, 1.7f, 2.3f);

		Engine.Run(0.8f, 0.1f);
		Assert.InRange(coDialog._Scroll.transform.position.y, -0.01f, 0.65f);
	}
}
