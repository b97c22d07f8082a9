/*
 * Checks AppData.IsDoubleGold against Lobby_Double_Gold_Date: MinValue reads as off, a future date
 * as on and is kept, and a past date as off, with the check itself resetting it to MinValue.
 */
using System;
using Xunit;

public class PackageRuleTests : GameTest
{
	[Fact]
	public void DoubleGoldHoldsUntilItsDateAndIsClearedAfter()
	{
		AppData.Lobby_Double_Gold_Date = DateTime.MinValue;
		Assert.False(AppData.IsDoubleGold());

		DateTime dtEnd = GameTime.Now.AddHours(1);
		AppData.Lobby_Double_Gold_Date = dtEnd;
		Assert.True(AppData.IsDoubleGold());
		Assert.Equal(dtEnd, AppData.Lobby_Double_Gold_Date);

		AppData.Lobby_Double_Gold_Date = GameTime.Now.AddMinutes(-1);
		Assert.False(AppData.IsDoubleGold());
		Assert.Equal(DateTime.MinValue, AppData.Lobby_Double_Gold_Date);
	}
}
