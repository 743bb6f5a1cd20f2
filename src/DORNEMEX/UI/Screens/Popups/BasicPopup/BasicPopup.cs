/*
 * Popup screen that shows a title, a message and up to three option buttons in a vertical menu. A
 * handler sends SetDisplay with a PopupDisplayParams; the screen makes one button per option that
 * is not hidden, in the order option 1, 2, 3, and gives each button its OptionChosen value as
 * payload. Further messages move the highlight, run the highlighted button's interaction and read
 * back the highlighted option's value, which is how the handler learns what was picked.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using TMPro;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Popups.BasicPopup
{
    public class BasicPopup : AMachScreen
    {
        //Prefab UI elements
        [SerializeField] private PopupVerticalMenuController_N19 m_list = null;
        [SerializeField] private TextMeshProUGUI m_title_text = null;
        [SerializeField] private TextMeshProUGUI m_message_text = null;
        [SerializeField] private ButtonPrompt m_accept_button = null;
        [SerializeField] private ButtonPrompt m_cancel_button = null;
        /// <summary>
        /// Cloned once per shown option in set_display.
        /// </summary>
        [SerializeField] private PopupMenuButton m_button_prefab = null;
		[SerializeField] private Transform m_button_attach_point = null;

		[SerializeField] private GameObject m_alert_icon = null;
        [SerializeField] private GameObject m_question_icon = null;

        private const bool IS_SKIPPABLE = false;
        private const bool IS_LOOPING = false;

        /// <summary>
        /// HowManyOptions is bound straight to a method of m_list, so m_list must be assigned on
        /// the prefab before init.
        /// </summary>
        protected override void mach_init()
        {
		    base.mach_init();
		    m_msg_handler_registry.RegisterImmediateAction<PopupDisplayParams>("SetDisplay", set_display);
		    m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
		    m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
		    m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
		    m_msg_handler_registry.RegisterRequest<OptionChosen>("GetSelectedOption", get_selected_option);
		    m_msg_handler_registry.RegisterRequest<int>("HowManyOptions",  m_list.GetSelectableElementCount);
        }

        void select_up() {
            m_list.SelectUp();
        }

        void select_down() {
            m_list.SelectDown();
        }

        IEnumerator on_interact() {
            yield return m_list.Interact();
        }

        OptionChosen get_selected_option() {
            return m_list.GetSelectedPayload<OptionChosen>();
        }

        /// <summary>
        /// SetParent keeps the world pose by default, so local position and scale are reset to
        /// place the clone at the attach point at unit scale.
        /// </summary>
        PopupMenuButton instantiate_vertical_button() {
            PopupMenuButton vButton = Instantiate(m_button_prefab);
            vButton.transform.SetParent(m_button_attach_point);
            vButton.transform.localPosition = Vector3.zero;
            vButton.transform.localScale = Vector3.one;
            return vButton;
        }

        /// <summary>
        /// The option value travels as the payload, which get_selected_option reads back for the
        /// highlighted row.
        /// </summary>
        PopupMenuDataElement_N19 make_data_element(OptionChosen option_number, string button_text) {
            PopupMenuDataElement_N19 data_element = new PopupMenuDataElement_N19(button_text);
            data_element.SetPayload(option_number);
            return data_element;
        }

        void set_display(PopupDisplayParams displayParam) {
            List<PopupMenuButton> buttons = new List<PopupMenuButton>();
            List<PopupMenuDataElement_N19> data_elements = new List<PopupMenuDataElement_N19>();

            m_title_text.text = displayParam.titleText;
            m_message_text.text = displayParam.messageText;

            // The accept prompt follows option 1 and the cancel prompt follows option 3; option 2
            // has no prompt of its own.
            m_accept_button.gameObject.SetActive(displayParam.option1State != PopupButtonState.HIDE);
            m_cancel_button.gameObject.SetActive(displayParam.option3State != PopupButtonState.HIDE);

            if (displayParam.option1State != PopupButtonState.HIDE) {
                buttons.Add(instantiate_vertical_button());
                data_elements.Add(make_data_element(OptionChosen.OPTION1, displayParam.option1Text));
            }
            if (displayParam.option2State != PopupButtonState.HIDE) {
                buttons.Add(instantiate_vertical_button());
                data_elements.Add(make_data_element(OptionChosen.OPTION2, displayParam.option2Text));
            }
            if (displayParam.option3State != PopupButtonState.HIDE) {
                buttons.Add(instantiate_vertical_button());
                data_elements.Add(make_data_element(OptionChosen.OPTION3, displayParam.option3Text));
            }

            // The first shown option starts highlighted: with option 1 hidden and options 2 and 3
            // shown, OPTION2 is the default. At least one option must be shown, since an empty
            // list has no element 0.
            string default_id = data_elements[0].GetId();
            m_list.Initialize(data_elements, buttons, default_id, m_anim_system);
            // Both icons are switched off here whatever the is_alert and is_question values are.
            m_alert_icon.SetActive(false);
            m_question_icon.SetActive(false);
        }
    }
}
