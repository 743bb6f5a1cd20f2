using System.Collections;
using UnityEngine;

using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Types;

namespace DORNEMEX.TrophyManager
{
	/// <summary>
	/// Owns one TrophyLoader. LoadTrophies must finish before GetTrophy, which copies the loaded
	/// prefabs.
	/// </summary>
	public class TrophyManager : Singleton<TrophyManager>
	{
		private const string LOAD_TROPHIES_COROUTINE = "TrophyLoader.LoadTrophies";
		private TrophyLoader m_loader;

		public TrophyManager()
		{
			m_loader = new TrophyLoader();
		}

		// Request a trophy of a specific type and whether it is animated just rotating or completely explodiong
		// Simpler animations are preferred as animation requires rigging and baking the animation into the meshes at a level deeper than the prefab
		public static GameObject GetTrophy(TrophyType trophy_type, bool is_animated)
		{
			// Create gameobject to return
			GameObject ret = new GameObject("Trophy");

			// Get the basic trophy
			GameObject trophy = Instance.m_loader.GetTrophy(trophy_type);
			// The trophy becomes a child of a "Trophy" wrapper, so callers move the wrapper while
			// the trophy keeps its own size scale.
			trophy.transform.SetParent(ret.transform);

			// The instance is new on every call, so adding an Animator here never duplicates one.
			if (is_animated)
			{
				// Substitute the animator onto the trophy
				trophy.AddComponent<Animator>().runtimeAnimatorController = Instance.m_loader.GetAnimatorController();
			}

			return ret;
		}

		// Load all the necessary trophy assets we can from the AssetBundle once
		public static IEnumerator LoadTrophies(IEventInfo event_info, ISeasonInfo season_info)
		{
			// Runs through DORNEMEXCoroutine and waits for it, so callers can yield on this until
			// loading completes.
			yield return DORNEMEXCoroutine.StartCoroutine(Instance.m_loader.LoadTrophies(event_info, season_info));
		}
	}
}
