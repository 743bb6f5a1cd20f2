/*
 * Two modes, career character at 0 and driver at 1.
 */
namespace DORNEMEX.CharacterManager
{
  public enum CharacterManagerMode
  {
    CMM_CAREER_CHARACTER,
    CMM_DRIVER
  }
}
