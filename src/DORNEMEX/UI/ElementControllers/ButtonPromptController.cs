/*
 * Collects button prompt elements and exposes an attach point set in the inspector.
 */
using UnityEngine;


namespace DORNEMEX.UI.ElementControllers
{
    public class ButtonPromptController : UI.ElementControllers.AElementController<UI.Elements.IButtonPromptElement>
    {
        public GameObject AttachPoint;
    }

}
