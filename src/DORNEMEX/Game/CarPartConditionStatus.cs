/*
 * Part condition grades with explicit values, from excellent at 0 to worn out at 3.
 */
namespace DORNEMEX.Game
{
  public enum CarPartConditionStatus
  {
    CPCS_EXCELLENT = 0,
    CPCS_FAIR = 1,
    CPCS_POOR = 2,
    CPCS_WORN_OUT = 3
  }
}
