// STUNT RACING SPECIFIC.
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class SmallTrackHorizontalListController : MachHorizontalListController<MachBasicImageListDataElement, SmallTrackListDisplayElement>
    {
        /// <summary>
        /// Stores the flag and shows or hides the decrement and increment arrow objects, each only
        /// if it is assigned. The base set_enabled is not called.
        /// </summary>
        protected override void set_enabled(bool enabled)
        {
            m_is_enabled = enabled;
            
            if(m_decrement_arrow_anim != null)
            {
                m_decrement_arrow_anim.gameObject.SetActive(enabled);
            }

            if(m_increment_arrow_anim != null)
            {
                m_increment_arrow_anim.gameObject.SetActive(enabled);
            }
        }
    }
}
