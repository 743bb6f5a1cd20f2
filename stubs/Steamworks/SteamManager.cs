// Stand-in for the component that starts the Steam API for the game and runs its callbacks
// every frame. Initialized tells the game's Steam classes whether the API started.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_initialized;

    public static bool Initialized
    {
        get { return s_instance != null && s_instance.m_initialized; }
    }

    private void Awake()
    {
        s_instance = this;
        m_initialized = SteamAPI.Init();
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        // Calls that the stand-in completes itself (remote storage) are delivered whether or not
        // the API started.
        SteamAPI.RunCallbacks();
    }
}
