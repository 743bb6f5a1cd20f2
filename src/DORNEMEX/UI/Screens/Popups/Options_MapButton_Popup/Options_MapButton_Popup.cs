/*
 * Presents the button-mapping popup, whose header, body and buttons are set entirely by its
 * handler through string-keyed immediate actions. mach_init registers the actions after base
 * initialization. The two string actions write the TextMeshPro fields, and the two bool actions
 * call SetActive on the accept and cancel button objects. Keys on both sides must match.
 */
using TMPro;
using UnityEngine;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Popups.Options_MapButton_Popup
{
    public class Options_MapButton_Popup : AMachScreen
    {
        /// <summary>
        /// These references are assigned in the Unity inspector. If one is missing, its setter
        /// throws when called.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_header_text = null;
        [SerializeField]
        private TextMeshProUGUI m_body_text = null;
        [SerializeField]
        private GameObject m_accept_button = null;
        [SerializeField]
        private GameObject m_cancel_button = null;

        private void set_title(string title)
        {
            m_header_text.text = title;
        }

        private void set_body_text(string message)
        {
            m_body_text.text = message;
        }

        private void display_accept_button(bool show)
        {
            m_accept_button.SetActive(show);
        }

        private void display_cancel_button(bool show)
        {
            m_cancel_button.SetActive(show);
        }

        protected override void mach_init()
        {
            base.mach_init();

            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetBodyText", set_body_text);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayAcceptButton", display_accept_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayCancelButton", display_cancel_button);
        }
    }
}
