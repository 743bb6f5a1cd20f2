/*
 * Sets and reads the career character's first and last name.
 */
using DORNEMEX.Game;

namespace DORNEMEX.GameState
{
  public interface ICareerCharacter
  {
    void SetCharacterName(string first_name, string last_name);

    string GetCharacterFirstName();

    string GetCharacterLastName();
  }
}
