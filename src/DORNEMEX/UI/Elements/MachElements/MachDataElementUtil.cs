/*
 * Builds the control nodes, sub-elements, categories and blank lines that vertical lists are
 * filled with. Most node builders give each entry an id, a label and a payload. The id comes from
 * the payload's ToString or from enum names, the label is either caller text or that same text,
 * and the payload is the value returned on selection. The node lists are then passed, with the id
 * of the node to select, into MakeVListSubDataElement; the private factories only forward to the
 * constructors.
 */
using System;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public static class MachDataElementUtil
    {
        private static MachVListSubDataElement make_v_list_sub_data_element(string id, string title, List<MachVListBasicControlNode> values, string selected_id)
        {
            return new MachVListSubDataElement(id, title, values, selected_id);
        }

        private static MachVListSubDataElement make_v_list_sub_data_element(string id, string title, int int_value, List<MachVListBasicControlNode> values, string selected_id)
        {
            return new MachVListSubDataElement(id, title, int_value, values, selected_id);
        }

        /// <summary>
        /// The node id is the payload's text, so an int payload of 3 gets id "3". A null payload
        /// throws when ToString is called.
        /// </summary>
        private static MachVListBasicControlNode create_control_node<TPayload>(TPayload payload, string label)
        {
            return new MachVListBasicControlNode(payload.ToString(), label, payload);
        }

        public static MachVListBasicControlNode CreateControlNode<TPayload>(TPayload payload, string label)
        {
            return create_control_node(payload, label);
        }

        /// <summary>
        /// Uses each label's index as payload and id, so labels {"Off","On"} give ids "0" and "1"
        /// with payloads 0 and 1.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateControlNodes(string[] labels)
        {
            var controls = new List<MachVListBasicControlNode>();

            for (int i = 0; i < labels.Length; i++)
            {
                controls.Add(create_control_node(i, labels[i]));
            }

            return controls;
        }

        /// <summary>
        /// Runs over labels.Length, so ids needs at least as many entries as labels.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateControlNodes(string[] ids, string[] labels)
        {
            var controls = new List<MachVListBasicControlNode>();

            for (int i = 0; i < labels.Length; i++)
            {
                controls.Add(create_control_node(ids[i], labels[i]));
            }

            return controls;
        }

        /// <summary>
        /// Needs at least two labels and pairs them by position. By default labels[0] maps to false
        /// and labels[1] to true. With flipped_true_false set, labels[0] maps to true and the true
        /// node comes first. Ids are "True" and "False" in either order.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateBoolControlNodes(string[] labels, bool flipped_true_false = false)
        {
            var controls = new List<MachVListBasicControlNode>();

            if (flipped_true_false)
            {
                controls.Add(new MachVListBasicControlNode("True", labels[0], true));
                controls.Add(new MachVListBasicControlNode("False", labels[1], false));
            }
            else
            {
                controls.Add(new MachVListBasicControlNode("False", labels[0], false));
                controls.Add(new MachVListBasicControlNode("True", labels[1], true));
            }
            return controls;
        }

        /// <summary>
        /// Id and label are both the payload's ToString text, so equal texts give duplicate ids.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateControlNodes<TPayload>(TPayload[] payloads)
        {
            var controls = new List<MachVListBasicControlNode>();

            for (int i = 0; i < payloads.Length; i++)
            {
                controls.Add(create_control_node(payloads[i], payloads[i].ToString()));
            }

            return controls;
        }

        /// <summary>
        /// Enum.GetValues and Enum.GetNames return members in the same order, so index i pairs a
        /// value with its name. The id is the member name, the payload is the boxed enum value, and
        /// labels must have an entry for each member. The foreach unboxes each value as int, which
        /// needs an enum backed by int.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateControlNodes(Type enum_type, string[] labels)
        {
            var controls = new List<MachVListBasicControlNode>();

            var values = Enum.GetValues(enum_type);
            var names = Enum.GetNames(enum_type);

            var i = 0;
            foreach (int value in values)
            {
                controls.Add(new MachVListBasicControlNode(names[i], labels[i], Enum.ToObject(enum_type, value)));
                i++;
            }

            return controls;
        }

        public static List<MachVListBasicControlNode> CreateControlNodes(int[] values, string[] labels)
        {
            var controls = new List<MachVListBasicControlNode>();

            for( int i = 0; i < values.Length; i++ )
            {
                controls.Add( CreateControlNode(values[i], labels[i] ));
            }

            return controls;
        }

        /// <summary>
        /// Same as the labelled enum overload, with each member name also used as the label.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateControlNodes(Type enum_type)
        {
            var controls = new List<MachVListBasicControlNode>();

            var values = Enum.GetValues(enum_type);
            var names = Enum.GetNames(enum_type);

            var i = 0;
            foreach (int value in values)
            {
                controls.Add(new MachVListBasicControlNode(names[i], names[i], Enum.ToObject(enum_type, value)));
                i++;
            }

            return controls;
        }

        /// <summary>
        /// Counts from min_value to max_value inclusive by step_value, with ids and labels set to
        /// the number's text. So 0, 10, 5 gives 0, 5 and 10, and 0, 9, 5 gives 0 and 5. step_value
        /// must be positive for the loop to end.
        /// </summary>
        public static List<MachVListBasicControlNode> CreateControlNodes(int min_value, int max_value, int step_value)
        {
            var controls = new List<MachVListBasicControlNode>();

            for (int i = min_value; i <= max_value; i += step_value)
            {
                controls.Add(CreateControlNode(i, i.ToString()));
            }

            return controls;
        }

        // behaves like the integer controls, but with a float step and labels formatted to decimal_places
        public static List<MachVListBasicControlNode> CreateControlNodes(float min_value, float max_value, float step_value, int decimal_places = 1)
        {
            var controls = new List<MachVListBasicControlNode>();

            // The Approximately check keeps max_value in the list when repeated float addition
            // lands just above it. For example, stepping 0 to 1 by 0.1 can sum to slightly more
            // than 1 on the last step.
            for (float i = min_value; i <= max_value || Mathf.Approximately(i, max_value); i += step_value)
            {
                // The result depends on the current culture, and N also inserts group separators,
                // so 1000 with one decimal place reads "1,000.0" under an English culture.
                var format_str = string.Format("N{0}", decimal_places);
                controls.Add(new MachVListBasicControlNode(i.ToString(format_str), i.ToString(format_str), i));
            }

            return controls;
        }

        /// <summary>
        /// The title doubles as the sub-element's id.
        /// </summary>
        public static MachVListSubDataElement MakeVListSubDataElement(string title, List<MachVListBasicControlNode> values, string selected_id)
        {
            return make_v_list_sub_data_element(title, title, values, selected_id);
        }

        public static MachVListSubDataElement MakeVListSubDataElement(string title, int int_value, List<MachVListBasicControlNode> values, string selected_id)
        {
            return make_v_list_sub_data_element(title, title, int_value, values, selected_id);
        }

        public static MachVListSubDataElement MakeVListSubDataElement(string id, string title, List<MachVListBasicControlNode> values, string selected_id)
        {
            return make_v_list_sub_data_element(id, title, values, selected_id);
        }

        public static MachVListSubDataElement MakeVListSubDataElement(string id, string title, int int_value, List<MachVListBasicControlNode> values, string selected_id)
        {
            return make_v_list_sub_data_element(id, title, int_value, values, selected_id);
        }

        public static MachVListCategory MakeVListCategory(string title)
        {
            return new MachVListCategory(title, title);
        }

        public static MachVListCategory MakeVListCategory(string id, string title)
        {
            return new MachVListCategory(id, title);
        }

        public static MachVListBlank MakeVListBlankLine()
        {
            return new MachVListBlank();
        }

        public static SponsorCardDataElement MakeSponsorCardDataElement(SponsorDisplay sponsorDisplay)
        {
            return new SponsorCardDataElement(sponsorDisplay.name, sponsorDisplay.logo,  sponsorDisplay.racePayout,  sponsorDisplay.signingBonus,  sponsorDisplay.partDiscount, sponsorDisplay.discountBrandLogo);
        }


        /// <summary>
        /// Any non-zero value, including negatives such as -1, reads as true.
        /// </summary>
        public static bool GetBoolFromInt(int val)
        {
            if ( val == 0 )
            {
                return false;
            }

            return true;
        }

    }
}
