/*
 * Six track categories for career upgrades, SHORT through FLAT, valued 0 to 5.
 */
namespace DORNEMEX.GameState
{
  public enum CareerTrackUpgradeType
  {
    SHORT,
    SPEEDWAY,
    SUPER_SPEEDWAY,
    ROAD,
    BANKED,
    FLAT
  }
}
