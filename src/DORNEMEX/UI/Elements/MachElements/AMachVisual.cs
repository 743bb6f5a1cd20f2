/*
 * Base for list visuals that keeps the animation system handed over through the IMGIAnimatable
 * interface for subclasses to use.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class AMachVisual : MonoBehaviour, IMGIAnimatable
    {
        protected DORNEMEXAnimationSystem m_anim_system = null;
        void IMGIAnimatable.SetAnimSystem(DORNEMEXAnimationSystem anim_system)
        {
            m_anim_system = anim_system;
        }
    }
}
