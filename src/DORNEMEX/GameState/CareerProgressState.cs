/*
 * Career progress states, DEACTIVATED through RETIRED; ICareerProgress.GetCurrentState reports one
 * of them.
 */
namespace DORNEMEX.GameState
{
  public enum CareerProgressState
  {
    DEACTIVATED,
    PRE_CAREER,
    PRE_SEASON,
    READY_TO_RACE,
    POST_RACE,
    POST_EVENT,
    PRE_EVENT,
    END_OF_SEASON,
    POST_SEASON,
    POST_CAREER,
    RETIRED
  }
}
