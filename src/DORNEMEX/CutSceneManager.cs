using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Playables;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;

namespace DORNEMEX {

    // CutSceneManager works a manager for cutscene playback by loading them on behalf of
    // a particular controller.  This reduces the amount of code in the various RaceCtl derivatives
    // controling particular stage flow and whatnot while centralizing it here.
    // Each stage must contribute an component to the cutscene asset that supplies the bindings
    // for various stage objects.
    public class CutSceneManager : MonoSingleton<CutSceneManager>, IMGIRaceMessageRelayRestrictor
    {
        #region enums
        public enum CSType {
            LANDING,
            RACE_INTRO,
            MAX
        }
        #endregion

        #region implementation
        private static bool use_lite_cutscenes() { return true; }
        /// <summary>
        /// With use_lite_cutscenes true, LANDING loads nothing and its m_lib slot stays null, while
        /// RACE_INTRO always loads the full timeline.
        /// </summary>
        private static bool should_use_lite_version(CSType t)
        { 
            if (!use_lite_cutscenes())
                return false; // always use the full versions...
            // otherwise, only use the landing lite version for now...
            if (CSType.RACE_INTRO == t)
                return false; 
            return true;
        }

        /// <summary>
        /// Null for MAX or an unknown type. LANDING names come from the track id, e.g. "abc" gives
        /// "ABC_LandingTimeline".
        /// </summary>
        private static string get_resource_name(CSType t, string res_id)
        {
            string name = null;
            switch (t)
            {
                case CSType.LANDING: name = CutSceneSupport.GetLandingAnimName(res_id); break;
                case CSType.RACE_INTRO: name = "RaceIntroCutScene"; break;
                default: break;
            }            
            return name;
        }

        // null on failure
        private static T get_res_from_req<T>(ResourceRequest req, string name)
            where T : class
        {
            // Null when the load failed or the asset is of another type.
            T t = req.asset as T;
            return t;
        }

        // load all of the cutscenes required for a particular event/stage.
        private IEnumerator load_cut_scenes(string res_id) 
        {
            // Slots are indexed by (int)CSType, so MAX is the array length.
            m_lib = new GameObject[(int)CSType.MAX];
            // Cleared by any full cutscene that fails to load; a skipped lite slot doesn't count
            // as a failure.
            m_apparently_ok = true;  // can't know until all are loaded...
            // Race messages are held back through MessagesAreAllowed until both load phases
            // finish.
            m_restrict_msgs = true;

            // first load phase concerns generic cutscene playables
            for (var i = CSType.LANDING; i < CSType.MAX; ++i)
            {
                if (should_use_lite_version(i))
                {
                    // don't issue a load request here...
                    m_lib[(int)i] = null;
                }
                else
                {
                    string res_name = get_resource_name(i, res_id);
                    ResourceRequest req = DORNEMEXUnityResources.LoadAsyncGameYearAgnostic(res_name);
                    // Loads run one after another with a yield each, so loading spans several
                    // frames.
                    yield return req;
                    GameObject go = get_res_from_req<GameObject>(req, res_name);
                    m_lib[(int)i] = go;
                    if (go == null)
                        m_apparently_ok = false;
                }
            }

            // second load phase is more for cutscene configuration stuff
            {
                string res_name = "RaceIntroClips";
                var req = DORNEMEXUnityResources.LoadAsyncGameYearAgnostic(res_name);
                yield return req;
                // Null if the clip library fails to load; this does not clear m_apparently_ok.
                m_ri_clip_lib = get_res_from_req<RaceIntroClipLibrary>(req, res_name);
            }
            m_restrict_msgs = false;
        }

        // remove the cutscene playables.
        private void unload_cut_scenes()
        {
            for (var i = 0; i < m_lib.Length; ++i)
                m_lib[i] = null;
            m_lib = null;
            m_ri_clip_lib = null;
        }

        private string remove_clone_from_name(string name) 
        { 
            // e.g. "RaceIntroCutScene(Clone)" becomes "RaceIntroCutScene".
            return name.Replace("(Clone)", ""); 
        }
        #endregion

        #region fields
        // list of all the loaded playable GameObjects
        private GameObject[] m_lib;  
        // library of race intro clips
        RaceIntroClipLibrary m_ri_clip_lib;
        // to control relaying of messages to timeline track messages
        bool m_restrict_msgs;
        // heuristic to warn us that there's probably a problem.
        bool m_apparently_ok;
        // true if a cutscene is currently playing
        bool m_cutscene_active;
        #endregion

        #region unity_methods
        // load of all the cutscenes, which are held internally.
        private void Start()
        {
            // Registered before loading starts, so the restriction applies while m_restrict_msgs
            // is true.
            DORNEMEXRaceMessageRelayer.TryAddRestrictor(this);

            string track_res_id = global::DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.resourceId;
            StartCoroutine(load_cut_scenes(track_res_id));
        }
        // cleanup
        protected override void DestroyImpl()
        {
            unload_cut_scenes();
        }
        #endregion

        #region public_api
        // begin the cutscene / initialized timeline.
        public PlayableDirector StartCutScene(CSType type)
        {
            // m_lib is set when Start runs the loader and cleared on destroy; outside that window
            // this returns null.
            if (m_lib == null)
                return null;
            GameObject z = Instantiate(m_lib[(int)type]);
            // Stripping the "(Clone)" suffix Instantiate adds keeps the name equal to the asset's.
            z.name = remove_clone_from_name(z.name);
            PlayableDirector pd = z.GetComponent<PlayableDirector>();
            CutSceneSupport.InitializeProxys(pd); // always initialize first
            pd.Play();
            CutSceneSupport.RefreshTimeline(pd); // always refresh after the director has had a chance to start
            m_cutscene_active = true;
            return pd;
        }

        // allow the user to destroy the cutscene directly instead of relying on it terminating itself.
        public void StopCutScene(PlayableDirector director)
        {
            if (director != null)
            {
                m_cutscene_active = false;
                // Proxies unbind while the timeline still exists, before its GameObject is
                // destroyed.
                CutSceneSupport.PrepProxysForDestruction(director);
                Destroy(director.gameObject);
            }
        }

        public void ResetRaceIntroClips()
        {
            if (m_ri_clip_lib != null)
                m_ri_clip_lib.Reset();
        }
        #endregion

        #region dornemex_race_relayer
        public bool CutSceneIsActive()
        {
            return m_cutscene_active;
        }

        public AnimationClip GetRaceIntroClip(RaceIntroClipLibrary.ClipSetType type)
        {
            // Each call takes a clip not yet used from the set until all are used;
            // ResetRaceIntroClips starts over.
            return m_ri_clip_lib.GetClipSet(type).GetFreshClip();
        }
        #endregion

        #region multiple_systems
        public bool IsApparentlyOK() { return m_apparently_ok; }
        #endregion

        #region DORNEMEXRaceMessageRelayer
        bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
        {
            // False while loading, so relayed race messages are held off until both load phases
            // finish.
            return (!m_restrict_msgs);
        }
        #endregion
    }
}
