/*
 * Returns the ICareerProgress for a given league.
 */
namespace DORNEMEX.GameState
{
  public interface ICareerProgressSupplier
  {
    ICareerProgress GetCareerProgress(LeagueId league_id);
  }
}
