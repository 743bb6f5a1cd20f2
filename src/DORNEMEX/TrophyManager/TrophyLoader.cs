/*
 * Loads the event trophy, the optional season trophy and a shared animator controller from one
 * asset bundle, then hands out scaled copies of the trophies. LoadTrophies is a coroutine that
 * must finish before GetTrophy or GetAnimatorController are used, because both read the fields it
 * fills. It keeps a loading indicator entry pushed for the whole load and unloads the bundle once
 * the assets have been read.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX.Globals;
using DORNEMEX.Utility.AssetBundles;

namespace DORNEMEX.TrophyManager
{
	public class TrophyLoader
	{
		/// <summary>
		/// Prefab templates; GetTrophy instantiates them instead of returning them, so each caller
		/// gets its own copy.
		/// </summary>
		private GameObject m_event_trophy;
		private GameObject m_season_trophy;
		private RuntimeAnimatorController m_trophy_animator_controller;
		/// <summary>
		/// Hold the size class used to scale the matching prefab; each is set together with its
		/// prefab in LoadTrophies.
		/// </summary>
		private ITrophyInfo m_event_trophy_info;
		private ITrophyInfo m_season_trophy_info;

		/// <summary>
		/// Pushed onto and later popped from the shared loading list, so the same string must be
		/// used in both calls.
		/// </summary>
		private const string LOADER_NAME = "TrophyLoader";
		private const string BUNDLE_NAME = "victory_sequence_trophies.rab";

		//This value must match the string value of the animator controller asset
		private const string TROPHY_ANIMATOR_CONTROLLER = "TrophyRotate_anim";

		// Model scaling values
		private const float X_SMALL_TROPHY_SCALE = 1.0f;
		private const float SMALL_TROPHY_SCALE = 1.0f;
		private const float MEDIUM_TROPHY_SCALE = 1.0f;
		private const float LARGE_TROPHY_SCALE = 1.0f;

		/// <summary>
		/// Sets a uniform scale on the given instance from its size class and returns the same
		/// object; a size not matched by any case keeps the scale at 1.0.
		/// </summary>
		private GameObject get_scaled_trophy(GameObject trophy, TrophyData.TrophySize trophy_size)
		{
			float scale = 1.0f;

			switch (trophy_size)
			{
				case TrophyData.TrophySize.TS_X_SMALL:
				{
					scale = X_SMALL_TROPHY_SCALE;
					break;
				}

				case TrophyData.TrophySize.TS_SMALL:
				{
					scale = SMALL_TROPHY_SCALE;
					break;
				}

				case TrophyData.TrophySize.TS_MEDIUM:
				{
					scale = MEDIUM_TROPHY_SCALE;
					break;
				}

				case TrophyData.TrophySize.TS_LARGE:
				{
					scale = LARGE_TROPHY_SCALE;
					break;
				}
			}

			trophy.transform.localScale = new Vector3(scale, scale, scale);

			return trophy;
		}

		/// <summary>
		/// Returns a fresh instance of the loaded prefab for this type, scaled by its stored size;
		/// TT_INVALID and any unlisted type give null.
		/// </summary>
		public GameObject GetTrophy(TrophyType trophy_type)
		{
			switch (trophy_type)
			{
				case TrophyType.TT_EVENT_TROPHY:
				{
					return get_scaled_trophy(Object.Instantiate(m_event_trophy), m_event_trophy_info.size);
				}

				case TrophyType.TT_SEASON_TROPHY:
				{
					return get_scaled_trophy(Object.Instantiate(m_season_trophy), m_season_trophy_info.size);
				}

				case TrophyType.TT_INVALID:
				default:
				{
					return null;
				}
			}
		}

		public RuntimeAnimatorController GetAnimatorController()
		{
			return m_trophy_animator_controller;
		}

		public IEnumerator LoadTrophies(IEventInfo evt_info, ISeasonInfo season_info)
		{
			LoadingIndicator.PushLoad(LOADER_NAME);
			// Each step waits on the previous request, so the bundle is fully loaded before any
			// asset is requested from it.
			yield return AssetBundleManager.LoadBundleAsync(BUNDLE_NAME);

			AssetBundleRequest ab_req;

			// Get event trophy from asset bundle
			ab_req = AssetBundleManager.GetAssetFromBundleAsync<GameObject>(BUNDLE_NAME, evt_info.trophy.trophyName);

			yield return ab_req;

			// The asset is read only after the request has been yielded on, when it has completed.
			m_event_trophy = (GameObject)ab_req.asset;
			m_event_trophy_info = evt_info.trophy;

			// Season trophy has an optional return so check for nil
			if (season_info != null)
			{
				// Get season trophy from asset bundle
				ab_req = AssetBundleManager.GetAssetFromBundleAsync<GameObject>(BUNDLE_NAME, season_info.trophy.trophyName);

				// When season info is null, this block is skipped and the season fields keep
				// whatever they held before.
				yield return ab_req;

				m_season_trophy = (GameObject)ab_req.asset;
				m_season_trophy_info = season_info.trophy;
			}

			// Get trophy animator controller from asset bundle
			ab_req = AssetBundleManager.GetAssetFromBundleAsync<RuntimeAnimatorController>(BUNDLE_NAME, TROPHY_ANIMATOR_CONTROLLER);

			yield return ab_req;

			m_trophy_animator_controller = (RuntimeAnimatorController)ab_req.asset;

			// The bundle is unloaded only after all the assets are read, and the indicator entry
			// is popped last so it stays up through the whole load.
			AssetBundleManager.UnloadBundle(BUNDLE_NAME);
			LoadingIndicator.PopLoad(LOADER_NAME);
		}
	}
}
