/*
 * A horizontal list controller that pairs title/subtitle/image data with series-team-experience
 * display elements. It adds nothing to its base class.
 */
using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class SeriesTeamExperienceHorizontalListController : MachHorizontalListController<BasicTitleSubTitleImageDataElement, SeriesTeamExperienceListDisplayElement>
    {

    }
}
