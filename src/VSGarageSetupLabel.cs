/*
 * Builds a prompt asking whether to keep the subject player's current setup, calling it Custom
 * Race when its slot equals 0 and Custom Qualify otherwise.
 */
using DORNEMEX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VSGarageSetupLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI            m_garage_name;

    int                                                 m_player_idx = 0;

    void OnEnable ()
    {
        GarageSetupWarehouse.Slot     slot = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager().GetCurrentSetupInfo(m_player_idx).slot;

        m_garage_name.text = "Do you want to keep this <color=#C61127FF>" + (slot==0 ? "Custom Race" : "Custom Qualify") + "</color> setup?";
    }

    /// <summary>
    /// The text is built only in OnEnable, so call this before enabling. The subject defaults to
    /// player 0.
    /// </summary>
    public void SetSubjectPlayer(int player_idx)
    {
        m_player_idx = player_idx;
    }
}
