/*
 * Vertical list of sub-controls that is set up from its display elements. Its switch options can
 * be rebuilt at runtime from a range of integer values and labels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachBasicVerticalListController : MachVerticalListController<MachVListSubDataElement, AMachVerticalListBase>
    {
        public void Initialize(List<MachVListSubDataElement> data_list, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            init_list_controller(data_list, get_display_elements(), starting_id, anim_system);
        }

        /// <summary>
        /// Bundles one option's id, label, value range, current value and labels for
        /// UpdateSwitchOptions. m_labels needs at least m_total_values entries.
        /// </summary>
        public class SwitchOptionsSetter
        {
            public SwitchOptionsSetter(string menu_option_id, string menu_option_label, int lowest_value, int total_values, int cur_value, string[] labels)
            {
                m_menu_option_id = menu_option_id;
                m_menu_option_label = menu_option_label;
                m_lowest_value = lowest_value;
                m_total_values = total_values;
                m_cur_value = cur_value;
                m_labels = labels;
            }

            public string m_menu_option_id;
            public string m_menu_option_label;
            public int m_lowest_value;
            public int m_total_values;
            public int m_cur_value;
            public string[] m_labels;
        }

        /// <summary>
        /// Values run upward from m_lowest_value, one per choice, each paired with the label at the
        /// same position. Example: lowest 1 and total 3 give values 1, 2 and 3 with labels[0],
        /// labels[1] and labels[2]. The current value is passed as a string. The element with that
        /// id is replaced first, then its choice count is synced.
        /// </summary>
        public void UpdateSwitchOptions(SwitchOptionsSetter opt_setter)
        {
            List<int> vals = new List<int>();
            List<string> labels = new List<string>();
            for (int i = 0; i < opt_setter.m_total_values; i++)
            {
                vals.Add(i + opt_setter.m_lowest_value);
                labels.Add(opt_setter.m_labels[i]);
            }
            UpdateDataElement(opt_setter.m_menu_option_id,
                              MachDataElementUtil.MakeVListSubDataElement(opt_setter.m_menu_option_id, opt_setter.m_menu_option_label,
                                                                          MachDataElementUtil.CreateControlNodes(vals.ToArray(), labels.ToArray()), opt_setter.m_cur_value.ToString()));
            SetSubControlNumberOfChoices(opt_setter.m_menu_option_id, opt_setter.m_total_values);
        }
    }
}
