/*
 * Holds the material manager of a race character model and uses it to swap the body and hat
 * textures for a car appearance's uniform and helmet. Play, Hide and Show do nothing.
 * SetMaterialManager must be called before SetOutfitMaterials and before the object is destroyed,
 * because both use the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX.CharacterManager
{
    public class CharacterInstance : MonoBehaviour, ICharacterInstance
    {
        MaterialManager<SkinnedMeshRenderer> m_material_manager;


        public void SetMaterialManager(MaterialManager<SkinnedMeshRenderer> material_manager)
        {
            m_material_manager = material_manager;
        }

        public void SetOutfitMaterials( ICarAppearance car_appearance) 
        {
            m_material_manager.SwapTexture("L_Body", car_appearance.uniform, null);
            m_material_manager.SwapTexture("L_Hat", car_appearance.helmet, null);
        }

        void ICharacterInstance.Play()
        {

        }

        void ICharacterInstance.Hide()
        {

        }

        void ICharacterInstance.Show()
        {

        }

        GameObject ICharacterInstance.GetGameObject()
        {
            return gameObject;
        }


        void OnDestroy()
        {
            // Assumes this object is deleted on scene change
            m_material_manager.DestroyMaterials();
        }
    }
}
