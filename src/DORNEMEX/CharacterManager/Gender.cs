/*
 * Two values, M and F, followed by Length, value 2, giving their count.
 */
using System;

namespace DORNEMEX.CharacterManager
{
  [Flags]
  public enum Gender
  {
    M,
    F,

    Length
  }
}
