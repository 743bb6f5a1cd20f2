/*
 * Vertical menu over league data elements. Its Initialize binds every child of
 * m_button_attach_point as a league visual and passes them to the base init_list_controller.
 */
using System.Collections.Generic;

using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
public class MachLeagueVerticalMenuController : 
    MachVerticalMenuController<MachLeagueDataElement, MachHorizontalLeagueVisualElement>
{
    [SerializeField]
    private Transform m_button_attach_point;

    public void Initialize(List<MachLeagueDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
    {
        List<MachHorizontalLeagueVisualElement> visual_els = new List<MachHorizontalLeagueVisualElement>();
        // Unlike the horizontal list, every child is taken, however many data elements there are.
        for(int i = 0; i < m_button_attach_point.childCount; ++i)
        {
            MachHorizontalLeagueVisualElement vis_el = 
                m_button_attach_point
                .GetChild(i)
                .GetComponent<MachHorizontalLeagueVisualElement>();
            visual_els.Add(vis_el);
        }

        init_list_controller(data_els, visual_els, starting_id, anim_sys);
    }
}
}
