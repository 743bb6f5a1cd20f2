using DORNEMEX;
using DORNEMEX.GameData;
using DORNEMEX.GameState;
using UnityEngine;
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

	[Fact]
	public void ACompanyTeamHoldsOneManagerPerTypeAndNoneForOtherTypes()
	{
		ICompanyManagerTeam team = new CompanyManagerTeam();
		var business = ScriptableObject.CreateInstance<BusinessManagerInfo>();
		business.SetId(7);
		var facility = ScriptableObject.CreateInstance<FacilityManagerInfo>();

		team.AssignManager(DORNEMEX.CompanyManagerType.BUSINESS, business);
		team.AssignManager(DORNEMEX.CompanyManagerType.FACILITY, facility);
		team.AssignManager(DORNEMEX.CompanyManagerType.SPONSORSHIP, business);

		Assert.Equal(7, team.GetManager(DORNEMEX.CompanyManagerType.BUSINESS).GetId());
		Assert.Equal(DORNEMEX.CompanyManagerType.FACILITY, team.GetManager(DORNEMEX.CompanyManagerType.FACILITY).GetManagerType());
		Assert.Null(team.GetManager(DORNEMEX.CompanyManagerType.SPONSORSHIP));

		team.RemoveManager(DORNEMEX.CompanyManagerType.BUSINESS);
		Assert.Null(team.GetManager(DORNEMEX.CompanyManagerType.BUSINESS));
	}
}
