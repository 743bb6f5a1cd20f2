/*
 * Vertical menu over results data. Its Initialize takes the visual elements ready made, rather
 * than reading them from the hierarchy, and hands both lists to the base setup unchanged.
 */
using System.Collections.Generic;

using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
public class MachResultsVerticalMenuController : 
    MachVerticalMenuController<MachResultsDataElement, MachVerticalResultsVisualElement>
{
    public void Initialize(
        List<MachResultsDataElement> data_els, 
        List<MachVerticalResultsVisualElement> display_btns, 
        string starting_id,
        DORNEMEXAnimationSystem anim_sys)
    {
        init_list_controller(data_els, display_btns, starting_id, anim_sys);
    }
}

}
