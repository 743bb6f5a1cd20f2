/*
 * Loads the character-creator asset bundle and turns its assets into per-category material lists
 * and a driver prefab, then hands out copies of these to the manager. Each SetUp coroutine clears
 * the ready flag and runs cr_load_assets. It can then move the prefab and instantiated index-0
 * body and hat materials into the saved fields, and only after that sets the flag. The
 * default-driver and driver-display paths then release the bundle assets and leave m_mat_providers
 * null. From then on MakeMaterial serves the saved copies and GetOptionCount reports 1.
 * MakeAnimCharacter clones the loaded prefab if there is one, otherwise the saved one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Utility.AssetBundles;

namespace DORNEMEX.CharacterManager
{
  public class CharacterLoader
  {
    /// <summary>
    /// Tears down loaded state; the saved prefab and saved materials are destroyed only when
    /// including_saved_assets is true. The store helpers move m_driver_custom into
    /// m_saved_character and null it first, so release_assets(false) leaves the saved prefab
    /// intact.
    /// </summary>
    System.Collections.IEnumerator release_assets(bool including_saved_assets = false)
    {
			if (m_mat_providers != null)
			{
				for (int i = 0; i < m_mat_providers.Length; ++i)
				{
					// CleanUp destroys every provider material as an asset, so anything that still
					// needs them must hold Instantiate copies, as the store helpers do.
					m_mat_providers[i].CleanUp();
				}
			}

			if (m_bundle_assets != null)
			{
				for (int b = 0; b < m_bundle_assets.Length; ++b)
				{
					// Bundle asset objects are destroyed only on a full release; otherwise only
					// the references are dropped.
					if (including_saved_assets)
					{
						GameObject.DestroyImmediate(m_bundle_assets[b], true);
					}
					m_bundle_assets[b] = null;
				}
				m_bundle_assets = null;
			}

			if (m_driver_custom != null)
			{
				GameObject.DestroyImmediate(m_driver_custom, true);
				m_driver_custom = null;
			}

			if (including_saved_assets)
			{
				if (m_saved_character_materials != null)
				{
					for (int i = 0; i < m_saved_character_materials.Length; ++i)
					{
						GameObject.DestroyImmediate(m_saved_character_materials[i], true);
						m_saved_character_materials[i] = null;
					}
				}
				if (m_saved_character != null)
				{
					GameObject.DestroyImmediate(m_saved_character, true);
					m_saved_character = null;
        }
      }

      // Clearing this switches MakeMaterial and GetOptionCount over to the saved-asset path.
      m_mat_providers = null;

      // Yields the unload operation, so the caller resumes only after unreferenced assets have
      // been unloaded.
      yield return Resources.UnloadUnusedAssets();
    }

    public CharacterLoader()
		{
		}
		
    /// <summary>
    /// Recurses depth-first, so every descendant, not just the direct children, ends up on
    /// CHAR_LAYER.
    /// </summary>
    private void add_self_and_children_to_character_layer(GameObject obj)
		{
			obj.layer = CHAR_LAYER;
			for ( int i = 0; i < obj.transform.childCount; ++i)
			{
				add_self_and_children_to_character_layer(obj.transform.GetChild(i).gameObject);
			}
		}

    public bool IsReady()
    {
      return m_is_ready;
    }

		public IEnumerator SetupForEdit()
		{
			// The flag drops before the coroutine yields, so IsReady reports false for the whole
			// load; the cr_ coroutine sets it back at the end.
			m_is_ready = false;
				yield return cr_setup_for_edit();
		}

		public IEnumerator SetUpForDisplay(CharacterState character_state)
		{
			m_is_ready = false;
				yield return cr_setup_for_display(character_state);
		}

		public IEnumerator SetUpForDefaultDriver()
		{
			m_is_ready = false;
				yield return cr_setup_for_default_driver();
		}

		public IEnumerator SetUpForDriverDisplay(IPersona persona)
		{
			m_is_ready = false;
				yield return cr_setup_for_driver_display(persona);
		}

		public void SaveCharacterAssets(CharacterState character_state)
		{
			store_saved_character_assets(character_state);
		}
		
		public Material MakeTintedMaterial(MatCategories category, int idx, Color color)
		{
			// Tints a fresh copy, so the shared provider or saved material keeps its own color.
			Material mat = GameObject.Instantiate(MakeMaterial(category, idx));
			mat.color = color;
			return mat;
		}
		public Material MakeMaterial(MatCategories category, int idx)
		{
			Material ret = null;

			// With providers released, the saved copy for the category is returned and idx has no
			// effect; e.g. MakeMaterial(Hat, 4) gives the saved index-0 hat.
			if (m_mat_providers == null)
			{
				ret = m_saved_character_materials[(int)category];
			}
			else
			{
				// Providers are indexed by the category's integer value, in the order
				// cr_load_assets built them.
				ret = m_mat_providers[(int)category].FindMaterial(category, idx);
			}

			return ret;
		}
		public GameObject MakeAnimCharacter( int player_idx, CharacterType t = CharacterType.CT_EDITOR )
		{
			// Prefers the freshly loaded prefab; after a store it is null, and the saved prefab is
			// cloned instead.
			GameObject m_character_obj = m_driver_custom;
			if (m_character_obj == null)
			{
				m_character_obj = m_saved_character;
			}

			// The clone is reset to the origin, with identity rotation and unit scale.
			var character_prefab = GameObject.Instantiate(m_character_obj);
			character_prefab.transform.position = Vector3.zero;
			character_prefab.transform.rotation = Quaternion.identity;
			character_prefab.transform.localScale = Vector3.one;

			var anim_controller = character_prefab.GetComponent<Animator>();

			return character_prefab;
		}

		public GameObject MakeMocapCharacter()
		{
			return null;
		}
		public int GetOptionCount(MatMainAndSubCategory category, int style_idx = -1)
		{
			// Once assets are released only the saved index-0 material exists, so one option is
			// reported.
			if (m_mat_providers == null)
			{
				return 1;
			}
			else
			{
				// Only the hat style maps to a category; every other value maps to
				// MatCategories.MAX.
				MatCategories m_cat = main_and_sub_to_mat_cat(category);
				return m_mat_providers[(int)m_cat].CountMaterials(m_cat, style_idx);
			}
		}

		public GameObject FindHead(GameObject character)
		{
			return find_named_object(character, "M_Head");
		}

		public GameObject FindBody(GameObject character)
		{
			return find_named_object(character, "M_Body");
		}

		public GameObject FindGenericDriverHat(GameObject character)
		{
			return find_named_object(character, "M_Cap");
		}

		/// <summary>
		/// Collects hat meshes by consecutive index among all descendants: it looks for M_Hat_00,
		/// then M_Hat_01, and so on, and stops at the first index not found. With M_Hat_00,
		/// M_Hat_01 and M_Hat_03 present, the result holds two objects and M_Hat_03 is never
		/// reached.
		/// </summary>
		public GameObject[] FindCustomDriverHats(GameObject character)
		{
			List<GameObject> ret = new List<GameObject>();

			int count;
			var mesh_list = character.GetComponentsInChildren<Transform>();
			// A pass adds at most one object because of the break, and the loop ends on the first
			// pass that adds nothing.
			do
			{
				count = ret.Count;
				// find other meshes
				string name_to_find = "M_Hat_" + MaterialProvider.MaterialIdxToString(MatCategories.Hat, ret.Count);
				for (int i = 0; i < mesh_list.Length; ++i)
				{
					if (mesh_list[i].name == name_to_find)
					{
						ret.Add(mesh_list[i].gameObject);
						break;
					}
				}
			} while (ret.Count != count);

			return ret.ToArray();
		}

		public string MakeMaterialCategoryString(MatCategories c, int idx)
		{
				return MaterialProvider.MakeMaterialNamePrefix(c);
		}

		public IEnumerator ReleaseAssets(bool including_saved_assets)
    {
			yield return release_assets(including_saved_assets);
		}

		IEnumerator cr_setup_for_edit()
    {
      // Runs the load as a named coroutine and waits for it before marking the loader ready.
      yield return DORNEMEX.Utility.Coroutines.DORNEMEXCoroutine<int>.Start("CharacterLoader.cr_setup_for_edit", cr_load_assets()).theCoroutine;
			m_is_ready = true;
		}
		IEnumerator cr_setup_for_display(CharacterState cs)
    {
      yield return DORNEMEX.Utility.Coroutines.DORNEMEXCoroutine<int>.Start("CharacterLoader.cr_setup_for_display", cr_load_assets()).theCoroutine;
      // Nothing is released on this path, so the providers stay loaded and MakeMaterial and
      // GetOptionCount still read the full lists.
      store_saved_character_assets(cs);
			m_is_ready = true;
    }

		IEnumerator cr_setup_for_default_driver()
		{
      yield return DORNEMEX.Utility.Coroutines.DORNEMEXCoroutine<int>.Start("CharacterLoader.cr_setup_for_default_driver", cr_load_assets()).theCoroutine;
      // Stores first, then releases without the saved flag, so only the saved prefab and the
      // copied materials survive.
      yield return store_default_driver_assets();
			m_is_ready = true;
		}
		
		IEnumerator cr_setup_for_driver_display(IPersona persona)
    {
      yield return DORNEMEX.Utility.Coroutines.DORNEMEXCoroutine<int>.Start("CharacterLoader.cr_setup_for_driver_display", cr_load_assets()).theCoroutine;
			yield return store_driver_assets(persona);
			m_is_ready = true;
		}

		/// <summary>
		/// Loads the bundle and keeps all its assets in m_bundle_assets. It builds one
		/// MaterialProvider for each of category values 0 and 1. It then finds the prefab named
		/// CHAR_NAME, moves it and its descendants onto CHAR_LAYER, and unloads the bundle. It
		/// requires CHAR_NAME to be present, because the layer walk dereferences the result.
		/// </summary>
		IEnumerator cr_load_assets()
    {
			// load the asset bundle
			yield return DORNEMEX.Utility.AssetBundles.AssetBundleManager.LoadBundleAsync(BUNDLE_NAME);

			// then take all the assets we need
			var req = DORNEMEX.Utility.AssetBundles.AssetBundleManager.GetAssetsFromBundleAsync<UnityEngine.Object>(BUNDLE_NAME);
			yield return req;
			m_bundle_assets = req.allAssets;

			// make materials for everything
			m_mat_providers = new MaterialProvider[2];
			for (int i = 0; i < 2; ++i)
			{
				m_mat_providers[i] = make_material_provider((MatCategories)i);
			}

      m_driver_custom = get_bundle_asset(CHAR_NAME) as GameObject;
			add_self_and_children_to_character_layer(m_driver_custom);

      // get rid of the bundle
			DORNEMEX.Utility.AssetBundles.AssetBundleManager.UnloadBundle(BUNDLE_NAME);
		}

		MatCategories main_and_sub_to_mat_cat(MatMainAndSubCategory category)
		{
			if ( category == MatMainAndSubCategory.MSC_HAT_STYLE )
			{
				return MatCategories.Hat;
			}
			return MatCategories.MAX;
		}

		/// <summary>
		/// Searches direct children only and matches by substring, returning the first child whose
		/// name contains the given text, or null.
		/// </summary>
		GameObject find_named_object(GameObject character, string name)
		{
			for (int i = 0; i < character.transform.childCount; ++i)
			{
				var child = character.transform.GetChild(i).gameObject;
				if (child.name.Contains(name))
				{
					return child;
				}
			}
			return null;
		}
		
		MaterialProvider make_material_provider(MatCategories c)
		{
			var ret = new MaterialProvider();
			ret.SetMaterialList(get_bundle_materials_in_category(c));
			return ret;
		}

		/// <summary>
		/// Returns the first asset whose name starts with L_DriverFace_ and ends with driver_name;
		/// a match that is not a Material yields null through the as cast.
		/// </summary>
		Material get_star_driver_face_material(string driver_name)
		{
			// find the right driver and return the material
			for (int i = 0; i < m_bundle_assets.Length; ++i)
			{
				var current_asset = m_bundle_assets[i];

				// selecting it based on the prefix and suffix
				if (current_asset.name.StartsWith("L_DriverFace_") && current_asset.name.EndsWith(driver_name))
				{
					return current_asset as Material;
				}
			}
			return null;
		}

		/// <summary>
		/// Exact, case-sensitive name match; the first match wins, and null is returned if none
		/// match.
		/// </summary>
		UnityEngine.Object get_bundle_asset(string name)
		{
			for (int i = 0; i < m_bundle_assets.Length; ++i)
			{
				var current_asset = m_bundle_assets[i];
				if (current_asset.name == name)
				{
					return current_asset;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects assets whose name contains the category prefix, e.g. L_Hat_ for Hat, skipping
		/// any with REMAP in the name; the direct cast requires every such asset to be a Material.
		/// </summary>
		Material[] get_bundle_materials_in_category(MatCategories c)
		{
			List<Material> ret_list = new List<Material>(); 
			// first pull out things with the Material prefix (L_)
			// and the kind of category we want
			string static_name_portion = MaterialProvider.MakeMaterialNamePrefix(c);

			for (int i = 0; i < m_bundle_assets.Length; ++i)
			{
				var current_asset = m_bundle_assets[i];

				// selecting it based on the prefix
				if (current_asset.name.Contains(static_name_portion) && !current_asset.name.Contains("REMAP"))
				{
					ret_list.Add((Material)current_asset);
				}

			}

			return ret_list.ToArray();
		}

		void store_saved_character_assets(CharacterState c)
		{
      store_saved_character_assets_helper(c);
    }

    public void OverrideBodyMaterial( Texture t )
    {
      const MatCategories cat = MatCategories.Body;

      // Both checks let this run in either state: the saved copy is updated if it exists, and the
      // provider materials are updated if they are still loaded.
      if (m_saved_character_materials != null
          && m_saved_character_materials[(int)cat] != null)
      {
        m_saved_character_materials[(int)cat].mainTexture = t;
      }

      if (m_mat_providers != null
          && m_mat_providers[(int)cat] != null)
      {
        m_mat_providers[(int)cat].OverrideTexture(cat, t);
      }
    }

    public void OverrideHatMaterial( Texture t )
    {
      const MatCategories cat = MatCategories.Hat;

      // Same two-target update as for the body, applied to the hat slot.
      if (m_saved_character_materials != null
          && m_saved_character_materials[(int)cat] != null)
      {
        m_saved_character_materials[(int)cat].mainTexture = t;
      }

      if (m_mat_providers != null
          && m_mat_providers[(int)cat] != null)
      {
        m_mat_providers[(int)cat].OverrideTexture(cat, t);
      }
    }
    
    /// <summary>
    /// Must run while providers are loaded: the new array is assigned before MakeMaterial is
    /// called, so without providers MakeMaterial would read this still-empty array. Copies are made
    /// because provider CleanUp destroys the originals. Handing m_driver_custom over and nulling it
    /// keeps release_assets from destroying the saved prefab.
    /// </summary>
    void store_saved_character_assets_helper()
    {
			// save the materials we need to save
			m_saved_character_materials = new UnityEngine.Material[2];
			MatCategories cat = MatCategories.Body;
			m_saved_character_materials[(int)cat] = GameObject.Instantiate(MakeMaterial(cat, 0));

			cat = MatCategories.Hat;
			m_saved_character_materials[(int)cat] = GameObject.Instantiate(MakeMaterial(cat, 0));

			//save the prefab
			m_saved_character = m_driver_custom;
			m_driver_custom = null;
    }
		/// <summary>
		/// Same steps as the overload above.
		/// </summary>
		void store_saved_character_assets_helper(CharacterState c)
		{
			// save the materials we need to save
			m_saved_character_materials = new UnityEngine.Material[2];
			MatCategories cat = MatCategories.Body;
			m_saved_character_materials[(int)cat] = GameObject.Instantiate(MakeMaterial(cat, 0));

			cat = MatCategories.Hat;
			m_saved_character_materials[(int)cat] = GameObject.Instantiate(MakeMaterial(cat, 0));

			//save the prefab
			m_saved_character = m_driver_custom;
			m_driver_custom = null;
		}


		IEnumerator store_default_driver_assets()
		{
			store_saved_character_assets_helper();
			
			yield return release_assets(false);
		}

		IEnumerator store_driver_assets(IPersona persona)
		{
			CharacterState cs = CharacterState.LoadCharacterStateFromIPersona(persona);
			store_saved_character_assets_helper(cs);

			yield return release_assets(false);
		}
		
		/// <summary>
		/// Index-0 body and hat copies, indexed by category and filled by the store helpers.
		/// </summary>
		UnityEngine.Material[] m_saved_character_materials;
		/// <summary>
		/// Prefab kept after release; it is set only by handing over m_driver_custom.
		/// </summary>
		GameObject m_saved_character = null;
		/// <summary>
		/// Prefab from the current bundle load; null once a store has taken it or after release.
		/// </summary>
		GameObject m_driver_custom = null;
		
    private const string BUNDLE_NAME = "charactercreator.rab";
    private const string LOADER_NAME = "CharacterLoader";
		const string CHAR_NAME = "DriverThirdPersonPrefab01";
		const string STAR_NAME = "M_AnimCharacterStar_M";
		const int CHAR_LAYER = 31;

    bool m_is_ready = false;		// will be false until everything is loaded!

		/// <summary>
		/// One provider for each of category values 0 and 1; null means released, which
		/// MakeMaterial and GetOptionCount test.
		/// </summary>
		MaterialProvider[] m_mat_providers = null;
		/// <summary>
		/// All objects taken from the bundle; the lookups walk it linearly and need it loaded.
		/// </summary>
		UnityEngine.Object[] m_bundle_assets = null;

    /// <summary>
    /// Wraps one category's material list and finds or counts materials by names of the form prefix
    /// plus two-digit index, with lettered variants such as _A and _B.
    /// </summary>
    class MaterialProvider
    {
      const string MAT_PREFIX = "L_";

      // get a ref to our materials
      Material[] list;

      public void SetMaterialList(Material[] m)
      {
        list = m;
      }

      public Material FindMaterial(MatCategories    c,
                                         int        index
      ){
        // Substring match on e.g. L_Hat_03, so L_Hat_03_A also matches; the first one in list
        // order is returned.
        string name = MaterialProvider.MakeMaterialName(c, index);
        for (int i = 0 ; i < list.Length ; ++i)
        {
          Material m = list[i];
          if (m.name.Contains(name))
          {
            return m;
          }
        }
        return null;
      }


      public void OverrideTexture(MatCategories             c,
                                  UnityEngine.Texture       t)
      {
        // Walks indices 0 to count-1 and retextures every material containing each indexed name,
        // lettered variants included; materials numbered at or past the count are not touched.
        int count = count_materials(c);
        for (int i = 0 ; i < count ; ++i)
        {
          string name = MaterialProvider.MakeMaterialName(c, i);
          for (int j = 0 ; j < list.Length ; ++j)
          {
            Material m = list[j];
            if (m.name.Contains(name))
            {
              m.mainTexture = t;
            }
          }
        }
      }

      public void CleanUp()
      {
				for (int i = 0; i < list.Length; ++i)
				{
					GameObject.DestroyImmediate(list[i], true);
				}
        list = null;
      }

      /// <summary>
      /// A negative idx counts the distinct options for the category; otherwise it counts every
      /// material for that one index, variants included.
      /// </summary>
      public int CountMaterials(MatCategories c, int idx = -1)
      {
        int ret = 0;

				if (idx < 0)
				{
					ret = count_materials(c);
				}
				else
				{
					ret = count_materials_with_index(c, idx);
				}

				return ret;
      }

			int count_materials_with_index( MatCategories c, int idx)
			{
				// E.g. Hat with idx 3 searches for L_Hat_03; with L_Hat_03_A and L_Hat_03_B
				// present the count is 2.
				string name = MakeMaterialNamePrefixWithIndex(c, idx);

				int ret = 0;
				for (int i = 0; i < list.Length; ++i)
				{
					if (list[i].name.Contains(name))
					{
						ret++;
					}
				}

				return ret;
			}

      int count_materials(MatCategories c)
      {
        string name = MakeMaterialNamePrefix(c);

        int ret = 0;
        for (int i = 0 ; i < list.Length ; ++i)
        {
          string cur = list[i].name;
          // With L_Hat_00, L_Hat_01_A and L_Hat_01_B the count is 2: the unlettered name counts,
          // _A counts, and _B does not.
          if (cur.StartsWith(name))
          {
            // if it doesn't end in a letter
            // (_A, _B, _C, etc) then it counts
            char last = cur[cur.Length - 1];
            if (!System.Char.IsLetter(last))
            {
              ret++;
            }
            else if (last == 'A')
            {
              // this one ends in _A, so we count it
              ret++;
            }
          }
        }

        return ret;
      }

      public static string MakeMaterialName(MatCategories c, int idx)
      {
        return MakeMaterialNamePrefix(c) + material_idx_to_string(c, idx);
      }

			public static string MakeMaterialNamePrefixWithIndex(MatCategories c, int idx)
			{
				return MakeMaterialNamePrefix(c) + material_idx_to_string(c, idx);
			}

      public static string MakeMaterialNamePrefix(MatCategories c)
      {
        // Uses the enum member name, so Hat gives L_Hat_.
        return MAT_PREFIX + c.ToString() + "_";
      }
      
      public static string MaterialIdxToString(MatCategories c, int idx)
			{
				return material_idx_to_string(c, idx);
			}

      static string material_idx_to_string(MatCategories c, int idx)
      {
        // Pads single digits: 3 becomes 03, and 12 stays 12.
        return ((idx < 10) ? "0" : "") + idx.ToString();
      }
      
    };
  }
}
