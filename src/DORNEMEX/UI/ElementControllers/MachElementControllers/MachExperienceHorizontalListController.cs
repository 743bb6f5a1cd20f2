/*
 * Horizontal list pairing experience data elements with their display elements; all of its
 * behaviour comes from the generic base.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachExperienceHorizontalListController : MachHorizontalListController<MachExperienceListDataElement, MachExperienceListDisplayElement>
    {
    }
}
