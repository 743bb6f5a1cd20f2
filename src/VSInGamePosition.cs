/*
 * Shows the focused car's place for this component's viewport next to the number of active racing
 * cars, refreshed every frame. The viewport index arrives through IVisualRequiringViewport and
 * defaults to 0.
 */
using UnityEngine;
using DORNEMEX;
using System.Text;
using TMPro;

public class VSInGamePosition : MonoBehaviour, IVisualRequiringViewport
{
    TextMeshProUGUI     m_pos;
    TextMeshProUGUI     m_total;
    StringBuilder       m_tot_sb;

    int                 m_viewport_idx = 0;
    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    void Awake ()
    {
        m_pos = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Position");
        m_total = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PositionTotal");
        m_tot_sb = new StringBuilder(8);
    }

    void Update ()
    {
        PhysType.LCarStats              car_stats = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);
        // Fewer than 10 cars uses format D1, otherwise D2, so place 3 shows as "3" among 8 cars
        // and "03" among 12.
        int                             pos_specifier = 2;
        if (Overlay.OverlayHelper.GetActiveRacingCarCount() < 10)
            pos_specifier = 1;
        string pos_format = "D" + pos_specifier;

        m_pos.text = car_stats.place.ToString(pos_format);

        // Clearing and refilling the one builder avoids allocating a new one each frame.
        m_tot_sb.Length = 0;
        m_tot_sb.AppendFormat ( "/ {0}", Overlay.OverlayHelper.GetActiveRacingCarCount ( ) );
        m_total.text = m_tot_sb.ToString();
    }
}
