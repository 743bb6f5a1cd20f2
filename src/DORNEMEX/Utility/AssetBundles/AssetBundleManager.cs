using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using DORNEMEX.Debug;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;



namespace DORNEMEX.Utility.AssetBundles
{
    /// <summary>
    /// Singleton that loads bundles from disk one at a time and keeps a reference count per bundle
    /// name. A bundle stays in memory until UnloadBundle has been called once for every load
    /// request that counted against it.
    /// </summary>
    public class AssetBundleManager :  MonoPersistentSingleton<AssetBundleManager>
    {
        #region Event

        /// <summary>
        /// Raised with the search path and bundle name after a bundle finishes loading. It is not
        /// raised when an optional bundle is missing. Subscribers are dropped in OnDisable.
        /// </summary>
        public event Action<string, string> e_onFinishedLoading;

        #endregion Event

        #region Class Interfaces

        /// <summary>
        /// Uses realtimeSinceStartup, so timings are not affected by Time.timeScale or pauses.
        /// </summary>
        private class AssetTimer
        {
            float t0;

            public AssetTimer()
            {
                Reset();
            }

            public void Reset()
            {
                t0 = Time.realtimeSinceStartup;
            }

            public float GetDeltaT()
            {
                return Time.realtimeSinceStartup - t0;
            }

            public string GetDeltaTText()
            {
                return GetDeltaT().ToString();
            }

        }

        /// <summary>
        /// Tracks a bundle whose load is queued or running. Requests for the same name that arrive
        /// meanwhile bump ref_count here instead of starting a second load. The total moves onto
        /// the AssetBundleNode when the load completes.
        /// </summary>
        class AssetBundlePendingLoadNode
        {
            public string name { get; set; }

            public bool is_loaded { get; private set; }

            // because we maintain a ref to each bundle we load, ie from content catalog
            //   and we have a pending list seemingly impartial to async calls to load a given bundle
            // we house who asks for a given bundle in the pending list, so that when
            //   it ASYNC finishes loading, we can store that at the appropriate positional ref cnt.
            // the main ref cnt should never be 0, and pending ref cnts should only increase those by when loading async is finished
            public int ref_count { get; private set; }

            public AssetBundlePendingLoadNode( string _name)
            {
                name = _name;
                // The request that created the node holds the first reference.
                ref_count = 1;
            }

            public  void AddRef()
            {
                this.ref_count++;
            }
        }

        class AssetBundleNode
        {
            public int refCnt { get; set; }

            public AssetBundle ab { get; private set; }

            public string path { get; private set; }

            public string name { get; private set; }

            public AssetBundleNode(AssetBundle _ab, string _path, string _name)
            {
                ab = _ab;
                path = _path;
                name = _name;
                // Starts at zero; the loader adds the pending node's count right after insertion.
                this.refCnt = 0; // no refs yet
            }

        }

        #endregion Class Interfaces

        #region Monobehaviours

        // multi-variant support is for being able to support multiple platforms without overwriting builds base on eg mobile vs hi res desktops
        // for this iteration, we'll START IGNORING them for now
        public string[] m_bundleVariants = null;

        string m_pathToBundles;

        /// <summary>
        /// Loads are serialized. Each load coroutine waits until its node is at the head, so only
        /// the head node is ever loading.
        /// </summary>
        Queue<AssetBundlePendingLoadNode> m_pending_bundles;

        Dictionary<string, AssetBundleNode> m_bundles;

        #endregion Monobehaviours


        /// <summary>
        /// Throws KeyNotFoundException if the bundle is not loaded, so check IsBundleLoaded first.
        /// </summary>
        static AssetBundle get_loaded_bundle(string name)
        {
            return (AssetBundleManager.Instance.m_bundles[name].ab);
        }

        /// <summary>
        /// Returns null when no load for this name is queued.
        /// </summary>
        AssetBundlePendingLoadNode get_pending_node(string name)
        {
            foreach( AssetBundlePendingLoadNode node in m_pending_bundles)
            {
                if (node.name == name)
                    return (node);
            }

            return (null);
        }

        void raise_on_finished_loading(string path, string bundle)
        {
            if (e_onFinishedLoading != null)
            {
                e_onFinishedLoading(path, bundle);
            }
        }







        bool this_platform_wants_cleaned_up_dir_separators_for_file_exists()
        {
            return (Util.ThisPlatformDoesNotLikeForwardSlashesInPathsForFileLib());
        }

        /// <summary>
        /// Always removes the head of the queue, not the given node, so call it only once that node
        /// has reached the head.
        /// </summary>
        void remove_pending(AssetBundlePendingLoadNode pending)
        {
            // note - anyone yo has a ref to this node has to note that it indeed has been removed here
            m_pending_bundles.Dequeue();
        }

        /// <summary>
        /// Callers must first check that no pending node exists for this name. Otherwise two loads
        /// of one bundle would both reach m_bundles.Add, and the second would throw on the
        /// duplicate key.
        /// </summary>
        IEnumerator load_bundle_coroutine(string bundleName, string path, bool must_load)
        {
            if (IsBundleLoaded(bundleName))
                yield break;

            AssetBundlePendingLoadNode pending = new AssetBundlePendingLoadNode(bundleName);
            m_pending_bundles.Enqueue(pending);

            // Wait our turn; earlier loads finish and dequeue themselves first.
            while (m_pending_bundles.Peek() != pending)
            {
                yield return (null);
            }

            AssetTimer timer = new AssetTimer();

            string file_path = make_file_path(bundleName, path);

            // Optional load: a missing file ends the request silently, and any references gathered
            // on the pending node are dropped with it.
            if (!must_load)
            {
                if (!File.Exists(file_path))
                {
                    remove_pending(pending);
                    yield break;
                }
            }

            AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(file_path);
            while (!abcr.isDone)
                yield return (null);

            AssetBundle ab = abcr.assetBundle;
            if (ab == null)
            {
                Log.LogWarningFormat("AssetBundleManager: failed to load bundle {0} from {1}", bundleName, file_path);
                remove_pending(pending);
                yield break;
            }

            // Add throws if the name is already present; the pending-node check in the callers
            // keeps it unique.
            m_bundles.Add(bundleName, new AssetBundleNode(ab, path, bundleName));
            // Carries over the creating request plus every request that joined while pending. For
            // example, three requests give refCnt 3.
            m_bundles[bundleName].refCnt += pending.ref_count;

            remove_pending(pending);

            report_completed_loading(bundleName, timer);

            raise_on_finished_loading(path, bundleName);
        }

        static void report_completed_loading(string name, AssetTimer timer)
        {
            if (IsVerboseToScreen())
            {
                Globals.LoadingIndicator.SetLoadingText("AB: " + name + " in " + timer.GetDeltaTText());
            }
        }

        /// <summary>
        /// Only reports the elapsed time; the request itself is returned to the caller separately.
        /// </summary>
        static IEnumerator time_get_asset_from_bundle_async( string name, AssetBundleRequest req, AssetTimer timer)
        {
            while (!req.isDone)
            {
                yield return (null);  // wait until it is done
            }

            report_completed_loading(name, timer);

        }


        // This is the implementation with the asset cast to the asset type we know we asked for
        static AssetBundleRequest get_asset_from_bundle_async_impl(string bundleName, string assetName)
        {
            // Returns null when the bundle is not loaded; a bundle that is still pending counts as
            // not loaded.
            if (!IsBundleLoaded(bundleName))
                return (null);

            AssetTimer timer = new AssetTimer();

            AssetBundleRequest abr = AssetBundleManager.Instance.m_bundles[bundleName].ab.LoadAssetAsync(assetName);

            string async_operation_name = bundleName + "/" + assetName;
            // The timing coroutine runs alongside the caller's own wait and reports only when
            // IsVerboseToScreen is true.
            DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("get_asset_from_bundle_async", time_get_asset_from_bundle_async(async_operation_name,abr,timer));

            return (abr);
        }

        // This is the implementation with the asset cast to the asset type we know we asked for.. T is the asset type
        static AssetBundleRequest get_asset_from_bundle_async_impl<T>(string bundleName, string assetName)
        {
            if (!IsBundleLoaded(bundleName))
                return (null);



            AssetTimer timer = new AssetTimer();

            AssetBundleRequest abr = AssetBundleManager.Instance.m_bundles[bundleName].ab.LoadAssetAsync<T>(assetName);

            string async_operation_name = bundleName + "/" + assetName;
            DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("get_asset_from_bundle_async", time_get_asset_from_bundle_async(async_operation_name,abr,timer));


            return (abr);
        }

        // This is the implementation with the asset cast as UnityEngine.Object - need to cast down to asset type we know that we asked for
        static AssetBundleRequest get_assets_from_bundle_async_impl<T>(string bundleName)
        {
            if (!IsBundleLoaded(bundleName))
                return (null);


            AssetTimer timer = new AssetTimer();

            AssetBundleRequest abr = AssetBundleManager.Instance.m_bundles[bundleName].ab.LoadAllAssetsAsync<T>();

            // The label reads like "bundle/<UnityEngine.Texture2D>" when T is Texture2D.
            string async_operation_name = bundleName + "/" + "<" + typeof(T).ToString() + ">";
            DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("get_assets_from_bundle_async", time_get_asset_from_bundle_async(async_operation_name,abr,timer));

            return (abr);
        }












        /// <summary>
        /// Returns true only when the bundle was already loaded and a reference was taken. False
        /// means the reference joined a queued load or a new load was started, and the bundle is
        /// not usable yet.
        /// </summary>
        bool load_bundle_begin_async(string bundleName, string path, bool must_load)
        {
            if (IsBundleLoaded(bundleName ))
            {
                AssetBundleManager.Instance.m_bundles[bundleName].refCnt++;
                return (true);
            }


            // deal with previous incomplete loads
            AssetBundlePendingLoadNode pend_node = get_pending_node(bundleName);
            if (pend_node != null)
            {
                pend_node.AddRef();

                return (false);
            }

            // this is the only way that idiot compliant unity lets us coroutine the real work
            AssetBundleManager.Instance.StartCoroutine(AssetBundleManager.Instance.load_bundle_coroutine(bundleName, path, must_load ));

            return (false);
        }

        /// <summary>
        /// Coroutine body behind the public loaders. Every path takes exactly one reference, except
        /// an optional load whose file is missing.
        /// </summary>
        IEnumerator do_load_bundle_async(string bundleName, string path, bool must_load)
        {
            if (IsBundleLoaded(bundleName))
            {
                m_bundles[bundleName].refCnt++;
                yield break;
            }


            // deal with previous incomplete loads
            AssetBundlePendingLoadNode pend_node = get_pending_node(bundleName);
            if (pend_node != null)
            {
                // Joining a pending load ends this coroutine at once, before that load finishes.
                // Waiting on it therefore does not mean the bundle is loaded; the reference is
                // added when the load completes.
                pend_node.AddRef();

                yield break;
            }



            // below this point we have a new bundle


            IEnumerator load_enum = load_bundle_coroutine(bundleName, path, must_load);
            // Stepping the inner enumerator here, rather than starting a separate coroutine, makes
            // this coroutine finish only when the load itself finishes.
            while (load_enum.MoveNext())
                yield return (null);

        }



        string fixup_path ( string path)
        {
            // Path.Combine inserts the platform separator, but the inputs may already contain '/'.
            // On platforms Util flags, every '/' is rewritten.
            if ( this_platform_wants_cleaned_up_dir_separators_for_file_exists())
            {
                return( path.Replace("/", Path.DirectorySeparatorChar.ToString()));
            }
            return (path);
        }


        // paths deal with per year dirs vs app dir
        string make_file_path(string bundle_name, string path)
        {
            // check in per year dir
            string file_path = Path.Combine(Path.Combine(path, GameYearManager.Instance.GetCurrentYearSubdir()), bundle_name);
            file_path = fixup_path(file_path);
            // The per-year copy wins. For path P, year subdir Y and bundle B, it tries P/Y/B
            // first, then falls back to P/B even if that file is also absent. Existence of the
            // result is left to the caller.
            if (File.Exists(file_path))
            {
                return (file_path);
            }

            // check in parent dir - eg global
            file_path = Path.Combine(path, bundle_name);
            return (fixup_path(file_path));
        }

        bool bundle_exists (string name, string path)
        {
            string bundle_path = make_file_path(name, path);

            return File.Exists(bundle_path);
        }


        /// <summary>
        /// Unload(false) frees bundle data only; objects already loaded from the bundles stay
        /// alive. Any bundle still listed here had a load without a matching UnloadBundle.
        /// </summary>
        protected void OnDisable()
        {
            int num_undisposed_bundles = 0;
            List<string> k = new List<string>();
            foreach (KeyValuePair<string, AssetBundleNode> kvp in m_bundles)
            {
                kvp.Value.ab.Unload(false);

                k.Add(kvp.Value.name);  // force sequential ordering
                num_undisposed_bundles += 1;
            }

            m_bundles.Clear();

            if (num_undisposed_bundles > 0)
            {
                StringBuilder sb = new StringBuilder(512);
                for( int i=0; i<k.Count; i++)
                {
                    sb.Append("\n");
                    sb.Append(k[i]);
                }
                Log.LogWarningFormat("AssetBundleManager: {0} bundles were still loaded when disabled:{1}", num_undisposed_bundles, sb);
            }

            // Drops every subscriber so none outlives this instance.
            e_onFinishedLoading = null;
        }



        /// <summary>
        /// The static helpers read m_pathToBundles and the collections through Instance, so none
        /// may be called before this has run.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            string ab_subdir = GetStreamingAssetsSubDirForAssetBundles();

            // Default search root is the platform streaming-assets folder plus "AssetBundles".
            m_pathToBundles = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.PlatformSpecific), ab_subdir);
            m_bundles = new Dictionary<string, AssetBundleNode>();
            m_pending_bundles = new Queue<AssetBundlePendingLoadNode>();
        }



        #region Reference Counted Helpers

        public static string GetStreamingAssetsSubDirForAssetBundles()
        {
            return ("AssetBundles");
        }

        public static bool AssetBundleExists(string name)
        {
            return AssetBundleManager.Instance.bundle_exists(name, AssetBundleManager.Instance.m_pathToBundles);
        }

        public static bool AssetBundleExistsExplicitPath(string name, string path)
        {
            return AssetBundleManager.Instance.bundle_exists(name, path);
        }

        //Does not attempt to load anything. 
        //Basically checks to see if anyone's loaded the bundle
        public static bool IsBundleLoaded(string bundleName)
        {
            // True only once a load has completed; bundles still queued or loading report false.
            return (AssetBundleManager.Instance.m_bundles.ContainsKey(bundleName));
        }

        public static string[] GetAssetNamesFromBundle(string bundleName)
        {
            return get_loaded_bundle(bundleName).GetAllAssetNames();
        }


        // Note - this routine will return null if the bundle is not loaded
        // user should not act on the asset until the async action completes
        public static AssetBundleRequest GetAssetFromBundleAsync<T>(string bundleName, string assetName)
        {
            if (!IsBundleLoaded(bundleName))
                return (null);


            return (get_asset_from_bundle_async_impl<T>(bundleName, assetName));

        }

        public static AssetBundleRequest GetAssetsFromBundleAsync<T>(string bundleName) where T: UnityEngine.Object
        {
            if (!IsBundleLoaded(bundleName))
                return (null);

            AssetBundleRequest abr = get_assets_from_bundle_async_impl<T>(bundleName);
            return (abr);
        }

        public static IEnumerator LoadBundleAsyncEnum(string bundleName)
        {
            // Returns the enumerator without starting it. The caller must step it, for instance by
            // yielding it from its own coroutine.
            return AssetBundleManager.Instance.do_load_bundle_async(bundleName, AssetBundleManager.Instance.m_pathToBundles, true);
        }


        public static Coroutine LoadBundleAsync(string bundleName)
        {
            return AssetBundleManager.Instance.StartCoroutine(AssetBundleManager.Instance.do_load_bundle_async(bundleName, AssetBundleManager.Instance.m_pathToBundles, true));
        }

        public static Coroutine LoadBundleAsyncExplicitPath(string bundleName, string path)
        {
            return AssetBundleManager.Instance.StartCoroutine(AssetBundleManager.Instance.do_load_bundle_async(bundleName, path, true));
        }

        public static Coroutine TryLoadBundleAsync(string bundleName)
        {
            // With must_load false, a missing file is skipped without error and no reference is
            // taken.
            return AssetBundleManager.Instance.StartCoroutine(AssetBundleManager.Instance.do_load_bundle_async(bundleName, AssetBundleManager.Instance.m_pathToBundles, false));
        }


        // important dependency - this unload mechanism assumes that all asset refcnts are unloaded prior to releasing the bundle
        // (else we could assert later, in the bundle being reloaded)
        public static bool UnloadBundle(string bundleName)
        {
            // Throws KeyNotFoundException for a bundle that is not loaded, including one still
            // pending. Each call releases one reference from a completed load.
            AssetBundleManager the = AssetBundleManager.Instance;

            the.m_bundles[bundleName].refCnt--;


            // Last reference gone: unload with false so objects already taken from the bundle
            // survive. Removing the entry makes a later load read the file again.
            if (the.m_bundles[bundleName].refCnt == 0)
            {
                the.m_bundles[bundleName].ab.Unload(false);
                the.m_bundles.Remove(bundleName);
                return (true);
            }

            return (false);
        }

        #endregion Reference Counted Helpers



        #region Logging

        public static bool IsVerboseToLog()
        {
            // Both verbose switches return false, so the timing text in report_completed_loading
            // is never shown.
            return false;
        }

        public static bool IsVerboseToScreen()
        {
            return false;
        }

        #endregion Logging
    }
}
