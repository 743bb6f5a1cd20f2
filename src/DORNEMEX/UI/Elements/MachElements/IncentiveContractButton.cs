/*
 * Displays an incentive contract as a selectable list button. It shows a title, a row of goal
 * markers, goal and race counts with plural suffixes, and a payout string, all read from an
 * IMachMenuButtonDisplayable. The list owner binds data through SetData and reports selection
 * changes, which map to the overlapping-button animation system's selected flag. Interaction waits
 * on that system's interaction routine. Text is rebuilt every frame in Update as well as once in
 * SetData, so changes in the bound data show without a new SetData call.
 */
using System.Collections;
using TMPro;
using UnityEngine;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
public class IncentiveContractButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{
    [SerializeField] private TextMeshProUGUI    m_title_text     = null;
    [SerializeField] private OrderedImageDisplay m_ordered_goals = null;
    [SerializeField] private TextMeshProUGUI    m_goal_title     = null;
    [SerializeField] private TextMeshProUGUI    m_race_title     = null;
    [SerializeField] private TextMeshProUGUI    m_payout_amount  = null;

    [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys = null;
    
    private IMachMenuButtonDisplayable m_data;

    #region State Machine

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

    /// <summary>
    /// A disabled entry goes to the disabled state and an enabled one to regular, both animated.
    /// Both clear the selected flag in the same way, so here they differ only by name.
    /// </summary>
    private void set_state_to_deselected()
    {
        if (!m_data.IsEnabled())
        {
            set_state_to_disabled(false);
        }
        else
        {
            set_state_to_regular(false);
        }
    }

    private void update_helper(string title, int goal_total, string goal_name, int race_count, string payout)
    {
        m_title_text.text = title;

        // The goal array is sized by race count, and its first goal_total entries are true. For
        // example, 2 goals within 5 races gives true, true, false, false, false.
        bool[] contract_goals = new bool[race_count];
        for (int i = 0; i < goal_total; ++i)
        {
            contract_goals[i] = true;
        }
		m_ordered_goals.SetData("", race_count, goal_total, contract_goals);

        m_goal_title.text = goal_total.ToString() + " " + goal_name + StringUtil.PluralSuffix(goal_total);
        m_race_title.text = "within " + race_count + " Race" + StringUtil.PluralSuffix(race_count);
        m_payout_amount.text = payout;
    }

    private void do_update()
    {
        if (m_data != null)
        {
            // A null label falls back to the default title, and the same default is used when no
            // data is bound.
            string title_local = (m_data.GetLabel5() == null) ? "INCENTIVE CONTRACT" : m_data.GetLabel5();
            update_helper(title_local,
                m_data.GetInt3(),
                m_data.GetLabel2(),
                m_data.GetInt(),
                m_data.GetSubHeading());
        }
        else
        {
            update_helper("INCENTIVE CONTRACT", 0, "", 0, "");
        }
    }

    #endregion
    
    private void Start()
    {
        m_overlaping_button_anim_sys.Init();
    }

    private void Update()
    {
        do_update();
    }

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        
        // If the animation system is still selected when data is re-bound, the selected state is
        // replayed with animation; the regular and disabled states are applied instantly.
        if (m_data.IsEnabled())
        {
            if (m_overlaping_button_anim_sys.GetSelected())
            {
                set_state_to_selected(instant: false);
            }
            else
            {
                set_state_to_regular(instant: true);
            }
        }
        else
        {
            set_state_to_disabled(instant: true);
        }

        // Visibility decides whether the object is active, and Update only runs while it is
        // active.
        gameObject.SetActive(m_data.IsVisible());

        
        do_update();
    }

    void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
    {
        set_state_to_selected(instant: false);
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
