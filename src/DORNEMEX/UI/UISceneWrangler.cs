/*
 * Persistent singleton that keeps the front-end UI root alive across scene loads and registers it
 * with UISceneManager as "FrontEndUI". Start subscribes to MoviePlayer's scene-load and pre-unload
 * events, so a movie hides UI and its unload restores it. OnDestroy unsubscribes and destroys the
 * UI root. Hiding for movies pushes a "PlayingMovie" darkener and, outside a career, deactivates
 * the movie list. Showing undoes these steps in reverse order. The career list changes only
 * through explicit calls to the TurnOff/TurnOn methods.
 */
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.UI
{
    public class UISceneWrangler : MonoPersistentLazySingleton<UISceneWrangler>
    {
        [SerializeField]
        private GameObject m_uiObject;

        [SerializeField]
        private GameObject[] m_uiObjectToHideForMovies;

        [SerializeField]
        private GameObject[] m_uiObjectsToHideForCareer;

        /// <summary>
        /// This is the handle returned by AddScene and used by Disable, Enable and IsSceneEnabled,
        /// so ConnectUpSceneToUI must run before them (Start calls it).
        /// </summary>
        private UISceneManager.SceneHandle m_vlh;
        
        private void Start()
        {
            // Because the root survives scene loads, it has to be destroyed explicitly, which
            // OnDestroy does.
            DontDestroyOnLoad(m_uiObject);
            MoviePlayer.Instance.e_on_scene_load += PreMovie;
            MoviePlayer.Instance.e_on_pre_unload += PostMovie;
            ConnectUpSceneToUI();
        }

        private bool is_in_career()
        {
            // A career counts as active whenever career progress is non-null.
            return (GameState.GSProxy.gameState.GetCareerProgress() != null);
        }

        private void PreMovie()
        {
            HideForMovies();
        }

        private void PostMovie()
        {
            ShowWhenDoneWithMovies();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing is done only when a MoviePlayer exists, rather than reaching through
            // Instance when none does.
            if (MoviePlayer.isInstantiated)
            {
                MoviePlayer.Instance.e_on_scene_load -= PreMovie;
                MoviePlayer.Instance.e_on_pre_unload -= PostMovie;
            }

            if (m_uiObject != null)
            {
                Destroy(m_uiObject);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Calling this again overwrites m_vlh with whatever handle AddScene returns.
        /// </summary>
        public void ConnectUpSceneToUI()
        {
            m_vlh = UISceneManager.Instance.AddScene("FrontEndUI", m_uiObject);
        }

        public void DisableScene()
        {
            DontDestroyOnLoad(m_uiObject);
            UISceneManager.Instance.DisableScene(m_vlh);
        }

        public void EnableScene()
        {
            UISceneManager.Instance.EnableScene(m_vlh);
        }

        public bool IsSceneEnabled()
        {
            return UISceneManager.Instance.IsSceneActive(m_vlh);
        }

        public void HideForMovies()
        {
            // This requires the UI_Attach singleton and its Darkener. The push is skipped when the
            // object has no ScreenDarkener component.
            Elements.ScreenDarkener screenDarkener = Attach.UI_Attach.Instance.GetScreenDarkenerAttachPoint().GetComponent<Elements.ScreenDarkener>();

            if (screenDarkener != null)
            {
                // The "PlayingMovie" key pairs this push with the PopDarkener in
                // ShowWhenDoneWithMovies.
                screenDarkener.PushDarkener("PlayingMovie", true);
            }

            if (!is_in_career())
            {
                // Null entries in the list are skipped.
                for (var u = 0; u < m_uiObjectToHideForMovies.Length; u++)
                {
                    if (m_uiObjectToHideForMovies[u] != null)
                    {
                        m_uiObjectToHideForMovies[u].SetActive(false);
                    }
                }
            }
        }

        public void ShowWhenDoneWithMovies()
        {
            if (!is_in_career())
            {
                for (var u = 0; u < m_uiObjectToHideForMovies.Length; u++)
                {
                    if (m_uiObjectToHideForMovies[u] != null)
                    {
                        m_uiObjectToHideForMovies[u].SetActive(true);
                    }
                }
            }

            // The darkener is popped last, after the objects have been re-enabled.
            Elements.ScreenDarkener screenDarkener = Attach.UI_Attach.Instance.GetScreenDarkenerAttachPoint().GetComponent<Elements.ScreenDarkener>();

            if (screenDarkener != null)
            {
                screenDarkener.PopDarkener("PlayingMovie");
            }
        }

        public void TurnOffNonCareerUIObjects()
        {
            // This list is separate from the movie list, and null entries are skipped.
            for (int i = 0; i < m_uiObjectsToHideForCareer.Length; i++)
            {
                if (m_uiObjectsToHideForCareer[i] != null)
                {
                    m_uiObjectsToHideForCareer[i].SetActive(false);
                }
            }
            
        }

        public void TurnOnNonCareerUIObjects()
        {
            for (int i = 0; i < m_uiObjectsToHideForCareer.Length; i++)
            {
                if (m_uiObjectsToHideForCareer[i] != null)
                {
                    m_uiObjectsToHideForCareer[i].SetActive(true);
                }
            }
        }
    }
}
