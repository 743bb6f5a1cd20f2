/*
 * Vertical menu of previous-competition rows whose display rows are always the children of its
 * attach point, gathered at initialisation.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class PreviousCompetitionVerticalMenuController : MachVerticalMenuController<PrevCompetitionDataElement, PrevCompetitionRow>
    {
        [SerializeField] private Transform m_button_attach_point;

        public void Initialize(List<PrevCompetitionDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // Rows follow child order; a child without a PrevCompetitionRow adds a null entry, and
            // the row count equals childCount.
            List<PrevCompetitionRow> display_btns = new List<PrevCompetitionRow>();
            for (int i = 0; i < m_button_attach_point.childCount; i++)
            {
                PrevCompetitionRow button = m_button_attach_point.GetChild(i).GetComponent<PrevCompetitionRow>();
                display_btns.Add(button);
            }

            this.init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }
    }
}
