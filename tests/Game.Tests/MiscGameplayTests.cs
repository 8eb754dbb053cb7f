/*
 * Three child nodes placed under a path object give the spline its points, which are then sampled
 * at 0, 0.5 and 1. An fx sequencer gets two actions listed out of time order and is run, reset and
 * run again, while the test watches when each target object is switched on.
 */
using UnityEngine;
using Xunit;

// What the game's effects steer with: the spline that a wrecked mini boss falls along (J34) and the fx sequence
// that a boss's activation and the hostile weapons run (J14).
public class MiscGameplayTests
{
	public MiscGameplayTests()
	{
		TestRun.Reset();
	}

	[Fact]
	public void TheSplineGoesThroughItsChildNodes()
	{
		GameObject goPath = new GameObject("Path");
		Vector3[] nodes = { new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(4, 0, 8) };
		foreach (Vector3 v in nodes)
		{
			GameObject goNode = new GameObject("Node");
			goNode.transform.position = v;
			goNode.transform.parent = goPath.transform;
		}
		ZALNORIA_RNS coSpline = goPath.AddComponent<ZALNORIA_RNS>();

		Assert.Equal(nodes[0], coSpline.GetPosition(0.0f));
		Assert.Equal(nodes[2], coSpline.GetPosition(1.0f));
		Vector3 vMiddle = coSpline.GetPosition(0.5f);
		// The middle node sits at z 4, so the 3 to 6 range leaves room for the curve not passing
		// through it exactly at parameter 0.5.
		Assert.InRange(vMiddle.z, 3.0f, 6.0f);
	}

	[Fact]
	public void AnFxSequenceRunsItsActionsInTimeOrderUntilItIsReset()
	{
		GameObject goTarget = new GameObject("Fx");
		goTarget.SetActive(false);
		GameObject goLate = new GameObject("LateFx");
		goLate.SetActive(false);

		GameObject go = new GameObject("Sequence");
		go.SetActive(false);
		IDT_FxSequencer coSequence = go.AddComponent<IDT_FxSequencer>();
		// The later action comes first in the array, so the test shows that actions fire by their
		// _Time and not by their index.
		coSequence._Actions = new IDT_FxSequencer.ActionData[]
		{
			new IDT_FxSequencer.ActionData { _Time = 1.0f, _Target = goLate },
			new IDT_FxSequencer.ActionData { _Time = 0.25f, _Target = goTarget },
		};
		go.SetActive(true);

		// After 0.5 s in 0.1 s steps, the 0.25 s action has fired but the 1.0 s one has not.
		Engine.Run(0.5f, 0.1f);
		Assert.True(goTarget.activeSelf);
		Assert.False(goLate.activeSelf);

		// The target is switched off by hand first, so only a fresh run of the sequence can switch
		// it on again. At 0.2 s, which is under 0.25, it must still be off.
		goTarget.SetActive(false);
		coSequence.ResetSequence();
		Engine.Run(0.2f, 0.1f);
		Assert.False(goTarget.activeSelf);
		Engine.Run(1.0f, 0.1f);
		Assert.True(goTarget.activeSelf);
		Assert.True(goLate.activeSelf);
	}
}
