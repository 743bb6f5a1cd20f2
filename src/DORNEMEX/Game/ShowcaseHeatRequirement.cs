/*
 * Five heat levels a showcase requirement can name, valued 0 through 4.
 */
namespace DORNEMEX.Game
{
  public enum ShowcaseHeatRequirement
  {
    RACED_IN_SHOWCASE,
    RACED_IN_C_MAIN,
    RACED_IN_B_MAIN,
    RACED_IN_A_MAIN,
    RACED_IN_QUALIFY_DASH
  }
}
