/*
 * Shows a horizontal strip of team logo tiles and lets another part of the program drive it
 * through named messages. mach_init maps each message name to a method, and each method forwards
 * the call to the tile controller. "CreateDisplay" builds the tiles, and it has to run before
 * selection, interaction or "GetSelectedPayload" have any tiles to work on. After it runs, the
 * controller owns both the duplicated button objects and the data elements.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Elements;


namespace DORNEMEX.UI.Screens.Career_LogoSelection
{
    public class Career_LogoSelection : AMachScreen
    {
        /// <summary>
        /// Receives the cloned buttons and the data elements, and holds the current selection.
        /// </summary>
        [SerializeField] LogoHorizontalListController m_tile_controller;
        /// <summary>
        /// Template object; one copy is instantiated per logo.
        /// </summary>
        [SerializeField] GameObject m_button_to_dupe;
        [SerializeField] ButtonPrompt m_back_button;

        /// <summary>
        /// "ShowBackButton" is bound straight to SetActive on the back prompt, so true shows it and
        /// false hides it. "OnInteract" is the only entry registered as a coroutine action, and
        /// "GetSelectedPayload" is the only request that returns a value.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title);
            m_msg_handler_registry.RegisterImmediateAction<ICustomTeamLogoList>("CreateDisplay", create_logo_tiles);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowBackButton", m_back_button.gameObject.SetActive);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest<ICustomTeamLogo>("GetSelectedPayload", get_selected_payload);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        IEnumerator on_interact()
        {
            yield return m_tile_controller.Interact();
        }

        /// <summary>
        /// The logo object itself is attached as the payload, so get_selected_payload later returns
        /// that same object rather than a copy of its name and sprite.
        /// </summary>
        private BasicTitleImageDataElement make_logo_data(ICustomTeamLogo display)
        {
            var data_element = new BasicTitleImageDataElement(display.teamName, display.sprite);
            data_element.SetPayload(display);
            return data_element;
        }

        /// <summary>
        /// An empty list creates no buttons and passes an empty pre-selected id. Otherwise the
        /// first logo in list order starts selected.
        /// </summary>
        void create_logo_tiles(ICustomTeamLogoList display_list)
        {
            var button_data = new List<BasicTitleImageDataElement>();
            for (int i = 0; i < display_list.Count; i++)
            {
                button_data.Add(make_logo_data(display_list[i]));
            }

            // Get the pre-selected tile
            string pre_selected = button_data.Count > 0 ? button_data[0].GetId() : "";

            // Create the button overhead
            for (int i = 0; i < button_data.Count; i++)
            {
                // One button is added per data element before Initialize is called, so the
                // controller gets equal numbers of buttons and data. For example, three logos give
                // three instantiated copies.
                GameObject button_object = Instantiate(m_button_to_dupe);
                m_tile_controller.AddButton(button_object);
            }

            m_tile_controller.Initialize(button_data, pre_selected, m_anim_system);
        }

        ICustomTeamLogo get_selected_payload()
        {
            return m_tile_controller.GetSelectedPayload<ICustomTeamLogo>();
        }

        void set_title(string title_text)
        {
            m_tile_controller.SetTitle(title_text);
        }

        void select_left()
        {
            m_tile_controller.SelectLeft();
        }

        void select_right()
        {
            m_tile_controller.SelectRight();
        }
    }
}
