/*
 * Contract for a character in an editor view: showing and hiding it, reaching its GameObject,
 * applying a CharacterState, and posing arms and head, plus an intro animation.
 */
using DORNEMEX.CharacterManager;
using DORNEMEX.Game;
using UnityEngine;
using DORNEMEX.CarManager;

namespace DORNEMEX.CharacterManager
{
  public interface ICharacterEditInstance
  {
    void Hide();
    void Show();
    UnityEngine.GameObject GetGameObject();

    void UpdateCharacter(CharacterState character_state);

    void ArmsDown(bool put_arms_down);

    void TurnHeadSide();

    void TurnHeadFront();

    void IntroAnimation();

    bool isHeadForward();
  }
}
