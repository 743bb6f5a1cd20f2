/*
 * Single value, MSC_HAT_STYLE, which as the only member equals 0.
 */
namespace DORNEMEX.CharacterManager
{
  public enum MatMainAndSubCategory
  {
    MSC_HAT_STYLE
  }
}
