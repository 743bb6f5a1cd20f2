using DORNEMEX.GameState;
using Xunit;

public class GameStateTests
{
	[Fact]
	public void ASpeedRatingMovesWithinFortyPointsOfTheBaseAndShowsBetween85And105()
	{
		ZeroBasedRating rating = ZeroBasedRating.ConstructFromCustomSkill(100);
		Assert.Equal(100, rating.GetCustomSkill());

		rating.Add(50);
		Assert.Equal(125, rating.GetUnclampedCustomSkill());
		Assert.Equal(105, rating.GetCustomSkill());

		rating.Add(-100);
		Assert.Equal(45, rating.GetUnclampedCustomSkill());
		Assert.Equal(85, rating.GetCustomSkill());
		Assert.True(ZeroBasedRating.ConstructFromCustomSkill(86).IsGreaterThan(rating));
	}
}
