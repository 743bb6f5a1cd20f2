// STUNT RACING SPECIFIC.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class TournamentSelectVerticalMenuController : MachVerticalMenuController<TournamentSelectDataElement, TournamentSelectVerticalButton>
    {
        [SerializeField] private Transform m_button_attach_point = null;

        /// <summary>
        /// Pairs the given data with the buttons already placed as children of the attach point, in
        /// hierarchy order. A child without a TournamentSelectVerticalButton adds a null entry. The
        /// starting ID and animation system go straight to the base initialisation.
        /// </summary>
        public void Initialize(List<TournamentSelectDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            List<TournamentSelectVerticalButton> visual_els = new List<TournamentSelectVerticalButton>();
            for(int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                TournamentSelectVerticalButton btn = m_button_attach_point.GetChild(i).GetComponent<TournamentSelectVerticalButton>();
                visual_els.Add(btn);
            }

            init_list_controller(data_els, visual_els, starting_id, anim_sys);
        }
    }
}
