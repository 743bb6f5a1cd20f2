using System.Collections;
using DORNEMEX.Globals;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace DORNEMEX.Utility.AssetBundles
{
    /// <summary>
    /// Loads sceneBundle, then additively loads sceneName from it in Start. It stays registered as
    /// a message relay restrictor, and MessagesAreAllowed returns false until loading has finished.
    /// </summary>
    public class AssetBundleAdditiveSceneLoader : MonoBehaviour, IMGIRaceMessageRelayRestrictor
    {
        [System.Serializable]
        public class ABSL_Event : UnityEvent<string, string>
        {
        }

        public string  sceneBundle;
        public string  sceneName;
        public ABSL_Event onFinishedLoading;
        public ABSL_Event onImmediatelyAfterLoadScene;
        [SerializeField]private bool m_keepResident = false;

        private bool m_is_loaded;

        private bool is_sane() { return m_is_loaded; }

        /// <summary>
        /// The order matters. onImmediatelyAfterLoadScene fires while the bundle is still loaded.
        /// The bundle may then be unloaded. m_is_loaded, FindExportedObjs and onFinishedLoading
        /// come last.
        /// </summary>
        IEnumerator Start ()
        {
            LoadingIndicator.PushLoad("Bundle Loader");
            DORNEMEXRaceMessageRelayer.TryAddRestrictor(this);

            float t0 = Time.realtimeSinceStartup;
            bool do_load = true;

            // A resident bundle that is already loaded is reused, so only the scene load runs.
            if (m_keepResident && AssetBundleManager.IsBundleLoaded(sceneBundle))
            {
                do_load = false;
            }

            if (do_load)
            {
                AssetBundleManager.IsVerboseToLog();
                yield return AssetBundleManager.LoadBundleAsync(sceneBundle);
            }
            // The scene can only be loaded once its bundle is loaded, so this follows the bundle
            // step.
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            onImmediatelyAfterLoadScene.Invoke(sceneBundle, sceneName);

            float td = Time.realtimeSinceStartup - t0;
            AssetBundleManager.IsVerboseToLog();
            if(AssetBundleManager.IsVerboseToScreen())
            {
                LoadingIndicator.SetLoadingText(sceneBundle + "/" + sceneName + " - Loaded in " + td.ToString());
            }

            // Waits one frame after the scene load before the bundle can be unloaded.
            yield return null;
            
            if (!m_keepResident)
            {
                // a little problematic here -
                // we need a way to unload the object containing the onFinished event 
                // so that we can fire the event and then decide if we want to unload or keep the bundle
                // unfortunately, unloading the bundle would destroy the onFinishedLoading, so we need
                // to ensure it's cleaned up, or save the call out until a later frame sometime

                AssetBundleManager.UnloadBundle(sceneBundle);
            }

            // Set before FindExportedObjs and onFinishedLoading, so relayed messages are allowed
            // by the time those run.
            m_is_loaded = true;
            if(BaseSingleton<AssetBundleObjectImporter>.isInstantiated)
                BaseSingleton<AssetBundleObjectImporter>.Instance.FindExportedObjs();

            LoadingIndicator.PopLoad("Bundle Loader");

            onFinishedLoading.Invoke(sceneBundle, sceneName);

            PlatformProxy.platformFeatures.GetVsyncPolicy().NotifyEnterTrack();
        }

        public bool MessagesAreAllowed()
        {
            return is_sane();
        }
    }
}
