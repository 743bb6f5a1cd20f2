/*
 * Builds one vertical list for the Jingle setting from the audio system's jingle player and
 * preselects the player's current jingle. It hands that list to the list controller in mach_init.
 * The SelectLeft, SelectRight and OnInteract messages are passed on as coroutines to that
 * controller. A GetJingle request reads back the string payload the controller holds for the
 * Jingle element. Each frame the test icon is shown only while the jingle player reports that it
 * is playing. Intro_WinJingleReturn carries an ACCEPT, BACK or NONE selection back to whoever
 * handles the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.Screens.Intro_WinJingle
{
    public class Intro_WinJingle : AMachScreen
    {
        [SerializeField]
        MachBasicVerticalListController m_sound_settings_controller;

        [SerializeField]
        GameObject m_jingle_test_icon;

        /// <summary>
        /// This one string is the title and id of the only data element and the id selected first,
        /// and get_jingle must look the element up by the same value.
        /// </summary>
        const string JINGLE_ID = "Jingle";

        private IEnumerator select_left()
        {
            yield return m_sound_settings_controller.SelectLeft();
        }

        private IEnumerator select_right()
        {
            yield return m_sound_settings_controller.SelectRight();
        }

        private IEnumerator on_interact()
        {
            yield return m_sound_settings_controller.Interact();
        }

        private string get_jingle()
        {
            return m_sound_settings_controller.GetPayloadById<string>(JINGLE_ID);
        }
        List<MachVListBasicControlNode> create_control_nodes(List<JingleFontendInfo> jingles)
        {
            var nodes = new List<MachVListBasicControlNode>();
            for (var i = 0; i < jingles.Count; i++)
            {
                // The jingle id goes in as both the first and the last constructor argument, with
                // the display name between them.
                nodes.Add(new MachVListBasicControlNode(jingles[i].id, jingles[i].name, jingles[i].id));
            }
            return nodes;
        }
        /// <summary>
        /// Makes one node for each step from min_value to max_value, both ends included, numbered
        /// by ii from 0. For example 0, 100, 25 gives five nodes labelled 0, 25, 50, 75 and 100
        /// with numbers 0 to 4. step_value must be positive or the loop never passes max_value.
        /// </summary>
        private List<MachVListBasicControlNode> create_slider_control_nodes(int min_value, int max_value, int step_value)
        {
            var nodes = new List<MachVListBasicControlNode>();
            var ii = 0;
            for (var value = min_value; value <= max_value; value += step_value)
            {
                nodes.Add(MachDataElementUtil.CreateControlNode<int>(ii, $"{value}"));
                ii++;
            }
            return nodes;
        }

        MachVListSubDataElement make_data_element(string title, List<MachVListBasicControlNode> values, string selected_id)
        {
            return new MachVListSubDataElement(title, title, values, selected_id);
        }

        MachVListCategory make_category(string title)
        {
            return new MachVListCategory(title, title);
        }

        void init_settings_controller()
        {

            var data_list = new List<MachVListSubDataElement>();

            data_list.Add(
                make_data_element(JINGLE_ID, create_control_nodes(DORNEMEXAudio.jinglePlayer.GetAllJingles()), DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle()));

            // The controller gets the element list, the id of the element to select first and the
            // screen's animation system.
            m_sound_settings_controller.Initialize(data_list, JINGLE_ID, m_anim_system);
        }

        protected override void mach_init()
        {
            init_settings_controller();
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest<string>("GetJingle", get_jingle);
        }

        void Update()
        {
            // This is checked every frame, so the icon follows playback as it starts and stops.
            m_jingle_test_icon.gameObject.SetActive(DORNEMEXAudio.jinglePlayer.IsPlaying());
        }
    }

    public class Intro_WinJingleReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            ACCEPT,
            BACK,
            NONE
        }

        public ReturnValue selection = ReturnValue.NONE;

        public Intro_WinJingleReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }
}
