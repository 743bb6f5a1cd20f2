/*
 * Shows the car-number badges of the focus car's draft partners in one viewport, fading the group
 * in while any partner exists and out when there are none. Each frame Update asks the AI plugin
 * for the partner list and copies changed entries into m_display_car_idxs, where -1 marks an empty
 * slot. It reloads the badge sprites only when some entry changed.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

public class VSDraftPartner : MonoBehaviour, IVisualRequiringViewport
{
    public Image[]              m_car_numbers;
    public CanvasGroup          m_draft_fader;

    /// <summary>
    /// One entry per badge slot; slot i is paired with m_car_numbers[i].
    /// </summary>
    int[]                       m_display_car_idxs = {-1, -1};
    PhysType.DraftBuddyInfo     m_draft_buddies;

    int                         m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) { m_viewport_idx = viewport_idx; }

    void cb_camera_changed( int viewport_idx, CamTypeProperties props )
    {
        if( viewport_idx != m_viewport_idx ) return;

    }

    void Awake()
    {
        for( int i = 0; i < m_display_car_idxs.Length; ++i )
            m_display_car_idxs[i] = -1;
        m_draft_fader.alpha = 0.0f;
    }

    void add_number_to_shown( int car_idx )
    {
        for( int i = 0; i < m_display_car_idxs.Length; ++i )
        {
            if( m_display_car_idxs[i] < 0 )
            {
                m_display_car_idxs[i] = car_idx;
                return;
            }
        }
    }

    void Update()
    {
        PhysDLL.AIGetDraftBuddies( out m_draft_buddies , DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx) );
        CarList car_list = CarList.GetGlobal();

        bool any_to_display = false;
        bool needs_sprite_update = false;
        for (int i=0; i<m_draft_buddies.buddies.Length; ++i )
        {
            if ( m_display_car_idxs[i] != m_draft_buddies.buddies[i] )
            {
                needs_sprite_update = true;
                m_display_car_idxs[i] = m_draft_buddies.buddies[i];
            }
        }
        // A single changed entry sets needs_sprite_update, which reloads the sprites of every
        // occupied slot, not only the changed one.
        for( int i = 0; i < m_display_car_idxs.Length; ++i )
        {
            if( m_display_car_idxs[i] >= 0 )
            {
                any_to_display = true;
                if (needs_sprite_update)
                {
                    m_car_numbers[i].sprite = CarAppearanceManager.GetCarAppearance(car_list[m_display_car_idxs[i]].passport.appearance_id).car_number_sprite;
                }
                m_car_numbers[i].gameObject.SetActive( true );
            }
            else
            {
                m_car_numbers[i].gameObject.SetActive( false );
            }
        }
        if (any_to_display)
        {
            // Fades in at 4 alpha units per second, a quarter second from empty to full, and fades
            // out twice as fast, an eighth of a second; both directions are clamped to 0..1.
            if ( m_draft_fader.alpha < 1.0f )
            {
                m_draft_fader.alpha += Time.deltaTime * 4.0f;
                if( m_draft_fader.alpha > 1.0f )
                    m_draft_fader.alpha = 1.0f;
            } 
        }
        else
        {
            if( m_draft_fader.alpha > 0.0f )
            {
                m_draft_fader.alpha -= Time.deltaTime * 8.0f;
                if( m_draft_fader.alpha < 0.0f )
                    m_draft_fader.alpha = 0.0f;
            }
        }
    }
}
