/*
 * Argument bundle for LoadExtraData: the raw save object plus the hot seat scheduler, team,
 * incentive, sponsor and facility objects it may need.
 */
using DORNEMEX.GameState;

namespace DORNEMEX.GameState
{
  public struct CPS_ExtraDataParams
  {
    public object data;
    public Game.HotSeatScheduler hot_seat_scheduler;
    public Game.TeamManager team_manager;
    public IncentiveFactory incentive_factory;
    public IIncentiveList incentive_list;
    public SponsorManager sponsor_manager;
    public DORNEMEX.Game.TeamFacility team_facility;
  }
}
