/*
 * A scrolling horizontal menu of DLC store entries that can also destroy every object parented
 * directly under its button attach point.
 */
using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class StoreHorizontalMenuController : BasicScrollingHorizontalMenuController<MachStoreMenuDataElement, DLCStoreListDisplayElement>
    {
        public void DestroyVisualElements()
        {
            foreach (Transform child in m_button_attach_point.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }
}
