using DORNEMEX.CarManager;
using DORNEMEX.Game;
using UnityEngine;

namespace DORNEMEX.CharacterManager
{
  /// <summary>
  /// Single-method contract that updates a character from an UpdateCharacterParams bundle.
  /// </summary>
  public interface ICharacterInstanceManager
  {
    void UpdateCharacter(UpdateCharacterParams ucp);
  }
}
