/*
 * Tells a splitscreen player to wait for the other player to finish qualifying. The other driver's
 * name is looked up on enable, and the text is rebuilt every frame.
 */
using TMPro;
using UnityEngine;

public class VSSplitscreenQualifyWaitingMessage : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField] TextMeshProUGUI m_message = null;

    int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int idx)
    {
        m_viewport_idx = idx;
    }

    void Update()
    {
        update_text();
    }

    void OnEnable()
    {
        // Viewport 0 looks at viewport 1; any other index looks at viewport 0.
        int other_viewport = m_viewport_idx != 0 ? 0 : 1;
        int other_player = Overlay.OverlayHelper.GetDefaultPlayerForViewport(other_viewport);
        int other_player_car = DORNEMEXGameMaster.GetGlobal().GetPlayerCar(other_player);
        m_other_player_name = CarList.GetGlobal()[other_player_car].driver_name;

        update_text();
    }

    void update_text()
    {
        m_message.text = string.Format("Waiting for <b>{0}</b> to finish qualifying.", m_other_player_name);

        float time_remaining = VSMultiplayerRaceTimeLimit.GetTimeRemaining();
        // The time line is appended only while the remaining time is above zero.
        if (time_remaining > 0)
        {
            m_message.text += ("\nTime remaining: <b>" + VSUtil.FormatTimeLimit(time_remaining) + "</b>");
        }
    }

    string m_other_player_name = "";
}
