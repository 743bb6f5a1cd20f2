using System;

namespace DORNEMEX.CharacterManager
{
  /// <summary>
  /// Material categories Body at 0 and Hat at 1; MAX, value 2, counts them.
  /// </summary>
  [Flags]
  public enum MatCategories
  {
    Body = 0,
    Hat = 1,
    MAX = 2
  }
}
