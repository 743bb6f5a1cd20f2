/*
 * Shows or hides the child object "Root" depending on whether the assigned player's current setup
 * is marked adjustable, checked again every frame.
 */
using UnityEngine;

using Overlay;
using DORNEMEX;

public class VSGarageButton : MonoBehaviour
{
    GameObject m_root;

	int m_player_idx;

	static GarageSetupManager get_gsm()
	{
        return DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
	}

    static bool is_player_setup_adjustable(GarageSetupManager gsm, int player_idx)
    {
        return gsm.GetCurrentSetupInfo(player_idx).adjustable;
    }

	public void SetPlayerIdx(int idx)
	{
		m_player_idx = idx;
	}

	public bool IsGarageButtonActiveForPlayer(int player_idx)
	{
		GarageSetupManager gsm = get_gsm();
		return is_player_setup_adjustable(gsm, player_idx);
	}

	void update_state()
	{
		// SetActive is called only when the state actually differs.
		bool is_adjustable = IsGarageButtonActiveForPlayer(m_player_idx);
		if (is_adjustable != m_root.activeSelf)
		{
			m_root.SetActive(is_adjustable);
		}
	}

	#region Image stuff (black magic)
	void Awake()
	{
		// Root is looked up before the first check; the player index is 0 until SetPlayerIdx is
		// called.
		m_root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
		update_state();
	}

	void Update()
	{
		update_state();
	}
	#endregion
}
