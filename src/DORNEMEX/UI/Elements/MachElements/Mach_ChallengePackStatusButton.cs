/*
 * Shows a challenge-pack tile with a title, background art, a completed count with a fill bar, a
 * finished badge, and either a pack marker or a DLC marker. Selection is animated by an
 * OverlapingButtonAnimationSystem that Start initialises. Update reads its zoom amount each frame
 * to blend the title colour. SetData takes the selected state back from that system rather than
 * storing it here.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;

using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class Mach_ChallengePackStatusButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

    [SerializeField] private TextMeshProUGUI m_title_text;
    [SerializeField] private TextMeshProUGUI m_challenges_completed;
    [SerializeField] private RectTransform m_challenge_fillbar_background;
    [SerializeField] private RectTransform m_challenge_fillbar_fill;
    [SerializeField] private GameObject m_pack_display;
    [SerializeField] private GameObject m_dlc_display;

    [SerializeField] private UI.Image m_selected_background;
    [SerializeField] private UI.Image m_deselected_background;
    [SerializeField] private GameObject m_all_challenges_completed_image;
    [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

    private IMachMenuButtonDisplayable m_data;


    


    private void set_state_to_regular(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }


    private void set_state_to_disabled(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }

    private void set_state_to_selected(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(true, instant);
    }

    private void set_state_to_deselected()
    {
        if (m_data.IsEnabled() == false)
        {
            set_state_to_disabled(false);
        }
        else
        {
            set_state_to_regular(false);
        }
    }

    private void Start()
    {
        m_overlaping_button_anim_sys.Init();
    }

    /// <summary>
    /// Disabled data skips every content update and snaps to unselected.
    /// </summary>
    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;


        if (m_data.IsEnabled())
        {
            m_title_text.text = m_data.GetTitle();
            // The same art goes into both backgrounds, and the deselected one is drawn with the
            // grayscale material.
            m_selected_background.sprite = m_data.GetImage();
            m_deselected_background.sprite = m_data.GetImage();
            m_deselected_background.material = MachStyleSupplier.grayscaleUIMaterial;
            // GetInt is the completed count and GetInt2 the total. gridStatAmountFont is placed
            // before the count and gridStatLabelFont before the " / " text. For example, 3 and 10
            // produce the count 3 followed by " / 10 COMPLETED".
            m_challenges_completed.text = MachStyleSupplier.gridStatAmountFont + m_data.GetInt().ToString() + MachStyleSupplier.gridStatLabelFont + " / " + m_data.GetInt2().ToString() + " COMPLETED";
            // The fill width is the background width times completed over total, and the height is
            // kept. For example, a 200-wide background with 3 of 10 done gives a fill 60 wide. A
            // count above the total makes the fill wider than the background.
            m_challenge_fillbar_fill.sizeDelta = new Vector2(m_challenge_fillbar_background.sizeDelta.x * ((float)m_data.GetInt() / (float)m_data.GetInt2()), m_challenge_fillbar_fill.sizeDelta.y);
            // The badge appears once the count reaches or passes the total, for example 10 of 10.
            m_all_challenges_completed_image.SetActive(m_data.GetInt() >= m_data.GetInt2());
            // GetBool selects exactly one of the pack and DLC markers.
            m_pack_display.SetActive(!m_data.GetBool());
            m_dlc_display.SetActive(m_data.GetBool());



            if (m_overlaping_button_anim_sys.GetSelected())
            {
                set_state_to_selected(false);
            }
            else
            {
                set_state_to_regular(true);
            }
        }
        else
        {
            set_state_to_disabled(true);
        }

        gameObject.SetActive(m_data.IsVisible());
    }

    /// <summary>
    /// A zoom of 0 gives tileTitleSelectedTextColor, a zoom of 1 gives tileTitleTextColor, and
    /// values in between blend linearly. Color.Lerp clamps values outside 0 to 1.
    /// </summary>
    void Update()
    {
        //Lerp color based on zoom amt
        m_title_text.color = Color.Lerp(MachStyleSupplier.tileTitleSelectedTextColor, MachStyleSupplier.tileTitleTextColor, m_overlaping_button_anim_sys.GetZoomAmt());
    }

    void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
    {
        set_state_to_selected(false);
    }

    IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
    {
        yield return m_overlaping_button_anim_sys.OnInteracted();
    }

    void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
    {
        set_state_to_deselected();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
    {
        return m_data.IsEnabled();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
    {
        return m_data.IsSelectable();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
    {
        return m_data.IsVisible();
    }
}

}
