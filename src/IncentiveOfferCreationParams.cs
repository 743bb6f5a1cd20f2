/// <summary>
/// Two value-type parameter bundles that are copied on assignment. The first holds rank, standing
/// and offer id, and adds race count, incentive id and league to them.
/// </summary>
public struct IncentiveCreationParams
{
    public int leagueRank;
    public int standingsPosition;
    public int numberOfRaces;
    public IncentiveOfferId incentive_offer_id;
    public IncentiveId incentive_id;
    public LeagueId league;
};

public struct IncentiveOfferCreationParams
{
    public int leagueRank;
    public int standingsPosition;
    public IncentiveOfferId incentiveOfferId;
};
