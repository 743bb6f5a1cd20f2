/*
 * Scrolling horizontal menu that binds news menu data elements to article box visuals, adding no
 * behaviour of its own.
 */
using UnityEngine;

using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachNewsHorizontalMenuController : 
    BasicScrollingHorizontalMenuController<MachNewsMenuDataElement, ArticleBox>
    {
    }
}
