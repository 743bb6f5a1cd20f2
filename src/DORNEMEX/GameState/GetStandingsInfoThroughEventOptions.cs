/*
 * Whether standings gathered through an event include the final event itself.
 */
namespace DORNEMEX.GameState
{
  public enum GetStandingsInfoThroughEventOptions
  {
    EXCLUDE_FINAL_EVENT,
    INCLUDE_FINAL_EVENT
  }
}
