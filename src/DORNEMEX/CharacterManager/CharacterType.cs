/*
 * Four character kinds, CT_ANIM through CT_VICTORY, valued 0 through 3.
 */
namespace DORNEMEX.CharacterManager
{
  public enum CharacterType
  {
    CT_ANIM,
    CT_MOCAP,
    CT_EDITOR,
    CT_VICTORY
  }
}
