/*
 * Return type for the part catalog handler, adding nothing beyond the exit action passed to its
 * base.
 */
namespace DORNEMEX.UI.Screens.Career_PartCatalog
{
    public class Career_PartCatalogReturn : MachUI.HandlerReturn
    {
        public Career_PartCatalogReturn( MachUI.HandlerAction action_on_exit )
			: base( action_on_exit )
        { }
    }
}
