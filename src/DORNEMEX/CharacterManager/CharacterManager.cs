/*
 * Exposes the character loader through a singleton and turns its loaded prefab and materials into
 * CharacterInstance or CharacterEditInstance components. It also re-applies body and hat materials
 * on request. The static entry points forward to Instance's CharacterLoader, so a SetUp coroutine
 * must finish, as IsReadyToProvideAssets reports, before characters are created. Edit instances
 * are given this manager, and it answers their UpdateCharacter by swapping the index-0 body and
 * hat materials. CleanUp releases everything, saved assets included, and destroys the singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Utility;
using DORNEMEX.Types;

namespace DORNEMEX.CharacterManager
{
	/// <summary>
	/// Groups what an update needs; update_materials reads only materialManager.
	/// </summary>
	public class UpdateCharacterParams
	{
					public CharacterState characterState;
					public MaterialManager<SkinnedMeshRenderer> materialManager;
					public Animator animator;
	}

	public class CharacterManager : Singleton<CharacterManager>
										, ICharacterInstanceManager
	{
		public CharacterManager()
    {
      m_character_loader = new CharacterLoader();
    }

    public static bool IsReadyToProvideAssets()
		{
			return CharacterManager.Instance.m_character_loader.IsReady();
		}

		public static IEnumerator SetupForEdit()
		{
      yield return CharacterManager.Instance.m_character_loader.SetupForEdit();
		}

		public static void SaveCharacterAssets(CharacterState character_state)
		{
			CharacterManager.Instance.m_character_loader.SaveCharacterAssets(character_state);
		}

		public static IEnumerator SetupForDefaultDisplay()
		{
			yield return CharacterManager.Instance.m_character_loader.SetUpForDefaultDriver();
		}

		public static IEnumerator SetupForDriverDisplay()
		{
			global::CarList carList = global::CarList.GetGlobal();
			int player_cnt = carList.CountPlayers(); 

			// Each iteration runs a full load, store and release cycle on the one shared loader,
			// so the saved assets left afterwards come from the final player.
			for (int i = 0; i < player_cnt; ++i)
			{
				IPersona persona = get_driver_persona(i);
        yield return CharacterManager.Instance.m_character_loader.SetUpForDriverDisplay(persona);
      }
		}

     /// <summary>
     /// Retextures both the saved body copy and any still-loaded provider body materials.
     /// </summary>
     public void OverrideOutfit(UnityEngine.Texture t)
    {
      Instance.m_character_loader.OverrideBodyMaterial(t);
    }

    public void OverrideHat(UnityEngine.Texture t)
    {
      Instance.m_character_loader.OverrideHatMaterial(t);
    }
     
		public static ICharacterEditInstance CreateEditCharacter(CharacterState character_state)
		{
      // The clone comes from whichever prefab the loader currently holds.
      GameObject go = CharacterManager.Instance.m_character_loader.MakeAnimCharacter(0, CharacterType.CT_EDITOR);
      var ret = go.AddComponent<CharacterEditInstance>();

		  var matman = new MaterialManager<SkinnedMeshRenderer>(go);
	 		ret.SetMaterialManager( matman );

			// Lets the instance call back into UpdateCharacter on this singleton.
			ret.SetEditInstanceManager( CharacterManager.Instance );

			return ret;
		}

		public static bool PlayerIsCustomDriver(int player_idx)
		{
            // A missing car entry gives null here, and the player then counts as not custom.
            IPersona     persona = get_driver_persona(player_idx);

            if (persona == null)
            {
                return false;
            }

            // player id means that the save file describes how to build him
			// CAREER is the same as CUSTOM_PLAYER in that we don't have a prefab
			// for this persona
			return persona.assetId == PersonaId.CUSTOM_PLAYER_ID || persona.assetId == PersonaId.CAREER_PERSONA_ID;
		}
		
		public static ICharacterInstance CreateCharacter(CharacterType character_type, int player_idx)
		{
      GameObject go = CharacterManager.Instance.m_character_loader.MakeAnimCharacter( player_idx, character_type);
      var ret = go.AddComponent<CharacterInstance>();

		  var matman = new MaterialManager<SkinnedMeshRenderer>(ret.gameObject);
	 		ret.SetMaterialManager( matman );

			return ret;
		}

		private static IPersona get_driver_persona( int player_idx )
		{
			CarEntry carEntry = global::CarList.GetGlobal().GetPlayerCar(player_idx);
            // GetPlayerCar may return null for an index without a car, and callers handle the
            // null.
            if(carEntry == null)
            {
                return null;
            }
			return carEntry.persona;
		}

		public static int GetOptionCount(MatMainAndSubCategory category, int category_idx = -1)
		{
			return CharacterManager.Instance.m_character_loader.GetOptionCount(category, category_idx);
		}
		
		void update_character(UpdateCharacterParams ucp)
		{
			update_materials( ucp );
		}

	 	/// <summary>
	 	/// Both slots use index 0; after a released load that is the only material there is.
	 	/// </summary>
	 	void update_materials(UpdateCharacterParams ucp)
		{
			// body
			update_material(ucp.materialManager, MatCategories.Body, 0);

			// hat
			update_material(ucp.materialManager, MatCategories.Hat, 0);
		}

		Material make_material(MatCategories c, int idx)
		{
			return m_character_loader.MakeMaterial(c, idx);
		}

		string get_mat_category_name(MatCategories c, int idx)
		{
			return CharacterManager.Instance.m_character_loader.MakeMaterialCategoryString(c, idx);
		}
		
	 	void update_tinted_material( MaterialManager<SkinnedMeshRenderer> material_manager,
																 MatCategories source_category,
													 			 MatCategories target_category,
													 			 int idx, Color color)
		{
			Material mat = make_material(source_category, idx);

			// first: set our color
			mat.color = color;

			// The key passed to SwapMaterial is the category prefix, e.g. L_Body_.
			string name = get_mat_category_name(target_category, idx);
			material_manager.SwapMaterial(name, mat);
		}

	 	void update_tinted_material(	MaterialManager<SkinnedMeshRenderer> material_manager,
																 			 	MatCategories category,
																			 	int idx, Color color)
		{
			update_tinted_material(	material_manager, category, category, idx, color	);
		}

		void update_material( MaterialManager<SkinnedMeshRenderer> material_manager,
																 MatCategories source_category,
													 			 MatCategories target_category,
													 			 int idx)
		{
			Material mat = make_material(source_category, idx);

			string name = get_mat_category_name(target_category, idx);
			material_manager.SwapMaterial(name, mat);
		}

											 
		void update_material(	MaterialManager<SkinnedMeshRenderer> material_manager,
																 			 	MatCategories category, int idx)
		{
			update_material(	material_manager, category, category, idx	);
		}
											 
		CharacterLoader m_character_loader;
	  public IEnumerator CleanUp()
    {
			// Releases with saved assets included, so the saved prefab and materials are
			// destroyed; the loader reference is cleared before Destroy.
			yield return m_character_loader.ReleaseAssets(including_saved_assets: true);

			m_character_loader = null;

			this.Destroy();
    }
    
    void ICharacterInstanceManager.UpdateCharacter(UpdateCharacterParams ucp)
    {
      update_character(ucp);
    }
  }
}
