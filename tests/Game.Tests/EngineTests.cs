using UnityEngine;
using Xunit;

// The first test: one of the game's MonoBehaviours, created on the engine stand-in,
// runs its Awake, Start, Update and a coroutine.
public class EngineTests
{
	public EngineTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void TutorialTimerRunsAwakeStartUpdateAndCoroutines()
	{
		GameObject go = new GameObject("TutorialTimer");
		go.SetActive(false);
		TutorialDialogTimer timer = go.AddComponent<TutorialDialogTimer>();
		timer._TextMesh = new GameObject("Text").AddComponent<TextMesh>();
		timer._Info1 = new GameObject("Info1");
		timer._Info2 = new GameObject("Info2");
		timer._Info3 = new GameObject("Info3");
		timer._ProgressRing = new GameObject("Ring").AddComponent<MeshRenderer>();
		timer._SpeedUpBtn = new GameObject("SpeedUp").AddComponent<TButton>();
		timer._BlinkBtnSpeedUp = new GameObject("Blink");
		timer._Seconds = 3.0f;
		bool finished = false;
		TutorialDialogTimer.EventCounterFinished += () => finished = true;

		go.SetActive(true);
		Assert.False(timer._Info2.activeSelf);

		Engine.Step(0.5f);
		Assert.Equal("00:03", timer._TextMesh.text);
		Assert.False(timer._Info2.activeSelf);

		Engine.Run(2.2f, 0.1f);
		Assert.True(timer._Info2.activeSelf);

		Engine.Run(1.0f, 0.1f);
		Assert.True(timer._Info3.activeSelf);
		Assert.Equal("00:00", timer._TextMesh.text);

		Engine.Run(1.0f, 0.1f);
		Assert.True(finished);
		Assert.False(timer.enabled);
	}
}
