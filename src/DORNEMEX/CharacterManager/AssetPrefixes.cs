/*
 * Five single-letter values, numbered 0 through 4 in declaration order.
 */
namespace DORNEMEX.CharacterManager
{
  public enum AssetPrefixes
  {
    A,
    L,
    M,
    N,
    S
  }
}
