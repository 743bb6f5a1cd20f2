using DORNEMEX.GameState;
using Xunit;

public class CareerTests
{
	[Fact]
	public void FanCountIsPinnedAtTheMaximumAndSurvivesASaveRoundTrip()
	{
		var fans = new FansTracker();
		fans.AddFans(999999990);
		fans.AddFans(100);
		Assert.Equal(999999999, fans.GetFanCount());

		var loaded = new FansTracker();
		Assert.True(loaded.NotifyLoad(fans.GetSaveData()));
		Assert.Equal(999999999, loaded.GetFanCount());
		Assert.False(loaded.NotifyLoad(null));
	}
}
