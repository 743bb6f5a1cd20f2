/*
 * Thin vertical menu for controller-mapping rows. Initialize forwards the data, display buttons,
 * starting id and animation system to the base list setup, and SetTitle writes the title text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    using Elements.MachElements;

    /// <summary>
    /// Vertical Menu Controller class
    /// </summary>
    public class ControllerMappingVerticalMenuController : MachVerticalMenuController<BasicTitleSubTitleBoolDataElement, ControllerMappingButton>
    {
        [SerializeField]
        TextMeshProUGUI m_title;

        public void Initialize(
            List<BasicTitleSubTitleBoolDataElement> data_els,
            List<ControllerMappingButton> display_btns,
            string starting_id,
            DORNEMEXAnimationSystem anim_sys
        )
        {
            init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }

        public void SetTitle(string title_text)
        {
            // ToUpper applies current-culture casing, and a null title throws
            // NullReferenceException.
            m_title.text = title_text.ToUpper(); // need it to always be in all caps!
        }
    }
}
