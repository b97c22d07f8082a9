using UnityEngine;
using Xunit;

public class UIActionTests : GameTest
{
	[Fact]
	public void PositionActionPlayedForwardReachesEndAfterDuringAndBackReturnsToStart()
	{
		UIPositionAction act = null;
		Engine.Build(() =>
		{
			act = new GameObject("Here").AddComponent<UIPositionAction>();
			act.Start = new Vector3(0f, 0f, 0f);
			act.End = new Vector3(100f, 50f, 0f);
			act.Delay = 0.5f;
			act.During = 1f;
		});
		int nAfter = 0;
		act.actAfter.AddListener(() => nAfter++);
		RectTransform rt = act.GetComponent<RectTransform>();

		act.Play(true);
		Engine.Run(1f);
		Assert.False(act.IsDone);
		Assert.InRange(rt.anchoredPosition3D.x, 1f, 99f);
		Assert.Equal(0, nAfter);
		Engine.Run(0.6f);
		Assert.True(act.IsDone);
		Assert.Equal(act.End, rt.anchoredPosition3D);
		Assert.Equal(1, nAfter);

		act.Play(false);
		Assert.Equal(act.End, rt.anchoredPosition3D);
		Engine.Run(1.6f);
		Assert.True(act.IsDone);
		Assert.Equal(act.Start, rt.anchoredPosition3D);
		Assert.Equal(2, nAfter);
	}
}
