/*
 * Contract for a displayed character: visibility, playback, GameObject access, and outfit
 * materials taken from a car appearance.
 */
using DORNEMEX.CarManager;

namespace DORNEMEX.CharacterManager
{
  public interface ICharacterInstance
  {
    void SetOutfitMaterials(ICarAppearance car_appearance);
    void Play();
    void Hide();
    void Show();
    UnityEngine.GameObject GetGameObject();
  }
}
