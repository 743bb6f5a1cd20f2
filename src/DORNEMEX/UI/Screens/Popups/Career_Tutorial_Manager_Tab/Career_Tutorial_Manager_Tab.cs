/*
 * A screen with no behaviour of its own: its initialisation only runs the base screen's setup.
 */
namespace DORNEMEX.UI.Screens.Popups.Career_Tutorial_Manager_Tab
{
    using DORNEMEX.UI.MachUI;
    
    public class Career_Tutorial_Manager_Tab : AMachScreen
    {

        protected override void mach_init()
        {
            base.mach_init();
        }
    }
}
