using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The device's position sent to the reporter every ten seconds (GPS), and the log view that shows the reporter's lines.
public class GpsTests : GameTest
{
	static Text BootManagers()
	{
		Engine.Build(Scenes.Managers);
		Engine.Step();
		return GameObject.Find("Reporter").GetComponentInChildren<CheckLogInRuntime>().GetComponentInChildren<Text>();
	}

	static int Reports()
	{
		return Reporter.Instance.liLogs.Count(l => l.StartsWith("[Location]"));
	}

	[Fact]
	public void PositionIsReportedEveryTenSecondsWhenTheLocationIsOnAtTheStart()
	{
		// off at the start: nothing, even once it is turned on
		BootManagers();
		// Location is off at boot, and turning it on later gives no reports.
		Engine.Run(11f);
		Engine.SetLocation(true, 37.5f, 127.25f);
		Engine.Run(11f);
		Assert.Equal(0, Reports());

		// Location is set before booting, because only the state at the start counts.
		Engine.Reset();
		Engine.SetLocation(true, 37.5f, 127.25f);
		Text view = BootManagers();
		Engine.Run(21f);

		// 21 seconds gives three reports, so the first is sent at the start: 0, 10 and 20 seconds.
		Assert.Equal(3, Reports());
		// Logged lines end with a line break.
		Assert.Equal("[Location] 37.5, 127.25\n", Reporter.Instance.liLogs.Last(l => l.StartsWith("[Location]")));
		Assert.Contains("[Location] 37.5, 127.25", view.text);
	}
}
