/*
 * Starts the UI once the app and the game state report ready. It registers the inspector's loading
 * indicator definitions, sets the black level loading indicator, then constructs the UI managers
 * in order. It waits for car appearance setup and the default character display, runs the league
 * manager's late unlock setup, and only then sets the flag that IsInited reports.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX.Types;
using DORNEMEX.Globals;
using DORNEMEX.GameState;
using DORNEMEX.Utility.AssetBundles;
using DORNEMEX.CharacterManager;

namespace DORNEMEX.UI
{
	public class UIInit : MonoBehaviour
	{
		bool m_is_inited = false;
		[SerializeField] LoadingIndicatorDefinition[] m_loadingIndicators = null;

		IEnumerator Start()
		{
			// Start runs as a coroutine, checking once per frame until both systems are ready.
			while (!AppManager.IsInited ())
			{
				yield return null;
			}
			while (!GSProxy.IsInited ())
			{
				yield return null;
			}

			// The factory is constructed before any definitions are added to it.
			new LoadingIndicatorFactory ();
			for (int i = 0; i < m_loadingIndicators.Length; i++)
			{
				LoadingIndicatorFactory.AddLoadingIndicator (m_loadingIndicators[i]);
			}

			LoadingIndicator.SetLoadingIndicator (LoadingIndicatorFactory.CreateLoadingIndicator<LevelLoadingIndicator> (LoadingIndicatorFactory.IndicatorType.BLACK));

			new UISuspender ();
			new AssetBundleObjectImporter ();
			new DLCUnlockManager ();
			new NewsfeedManager (new WebAPI.BrowseServiceAPI (DORNEMEX.NG.NGUtil.GetBaseURL (), null));
			new UISceneManager ();
			new UIScreenHistory ();
			new TrackLoadingScreenProvider ();
			new DORNEMEX.UI.MachUI.MachUIWindowManager ();
			new CarAppearanceManager ();
			new ScenarioWarehouse ();
			new DORNEMEX.CharacterManager.CharacterManager ();
			yield return BaseSingleton<CarAppearanceManager>.Instance.SetupManager ();
			yield return DORNEMEX.CharacterManager.CharacterManager.SetupForDefaultDisplay ();
            InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.LateInitForUnlockHandling();

            // Set only after every setup step above has finished, so a true IsInited means all
            // managers exist.
            m_is_inited = true;
		}

		public bool IsInited()
		{
			return m_is_inited;
		}
	}
}
