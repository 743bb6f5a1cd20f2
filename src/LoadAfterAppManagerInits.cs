/*
 * Sets the game run mode on wake, then checks every frame until AppManager is initialized and
 * loads the start UI scene alone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DORNEMEX.Globals;

public class LoadAfterAppManagerInits : MonoBehaviour {
    [SerializeField] private string m_startUiScene;

    void Awake()
    {
        AppManager.SetAppRunMode(AppManager.AppRunModeType.GAME_PROJECT);
    }

    void Update()
    {
        if (AppManager.IsInited())
        {
            SceneManager.LoadScene(m_startUiScene, LoadSceneMode.Single);
        }
    }
}
