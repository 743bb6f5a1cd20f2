/*
 * Asks SceneManager to load the configured scene on each frame this component updates.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class DORNEMEX_LoadScene : MonoBehaviour
{
    [SerializeField] private string m_sceneName;

    void Update()
    {
        SceneManager.LoadScene(m_sceneName);
    }
}
