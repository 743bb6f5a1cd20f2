/*
 * Internal indices for body and hat materials; LENGTH, value 2, ends the list.
 */
namespace DORNEMEX.CharacterManager
{
  internal enum CharacterMaterialIndex
  {
    CMI_BODY,
    CMI_HAT,

    LENGTH
  }
}
