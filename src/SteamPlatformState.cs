/*
 * Tracks whether the Steam overlay is open: a callback registered only when SteamManager is
 * initialized sets m_constrained from the overlay's active flag, and ShouldPause reports that
 * flag.
 */
using Steamworks;
using DORNEMEX;

public class SteamPlatformState : IPlatformState
{
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
	private bool m_constrained;

	public SteamPlatformState()
	{
        if (SteamManager.Initialized)
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);		
	}

	void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (pCallback.m_bActive != 0)
        {
        	m_constrained = true;
        }
        else
        {
        	m_constrained = false;
        }
    }

	public bool ShouldPause()
	{
		return m_constrained; 
	}
}
