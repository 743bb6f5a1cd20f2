/*
 * Each frame, sets the back button label of the qualifying pause menu: with a fastest lap above
 * zero it reads Qualify With plus that time, otherwise Exit Qualify.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VSQualifyPause : MonoBehaviour, IVisualRequiringViewport
{
    TextMeshProUGUI m_finish_qualify;
    int m_viewport_idx;
    float m_qualify_lap_time;

    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx )
    {
        m_viewport_idx = viewport_idx;
    }

    void update_menu()
    {
        PhysType.LCarStats cs = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);
		// Zero or below means no lap has been completed yet.
		m_qualify_lap_time = cs.fastest_lap;
		m_finish_qualify.text = m_qualify_lap_time > 0 ? string.Format( "Qualify With {0}", VSUtil.FormatLapTime( m_qualify_lap_time ) ) : "Exit Qualify";
    }

    void Awake()
    {
        m_finish_qualify = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "BackButtonText" );
    }

    void Enable()
    {
        update_menu();
    }

    void Update()
    {
        update_menu();
    }
}
