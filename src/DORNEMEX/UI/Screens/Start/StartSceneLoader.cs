/*
 * Checks every frame whether the app manager is initialised and, once it is, loads the configured
 * scene, replacing all open scenes.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace DORNEMEX.UI.Screens.Start
{
public class StartSceneLoader : MonoBehaviour
{

    [SerializeField]
    private string m_sceneName;

    // Update is called once per frame
    void Update()
    {
        if (DORNEMEX.Globals.AppManager.IsInited()) 
        {
            SceneManager.LoadScene(m_sceneName, LoadSceneMode.Single);
        }
    }
}
}
