namespace DORNEMEX.CharacterManager
{
  /// <summary>
  /// Internal list of seven model parts, Bust through Teeth, valued 0 to 6.
  /// </summary>
  internal enum ModelCategories
  {
    Bust,
    Head,
    Eye,
    Hair,
    Hat,
    Body,
    Teeth
  }
}
