/*
 * Runs the options screen as a one-state loop. It refreshes DLC, sets the OPTIONS heading with a
 * scrim, and shows the options tab root until it closes. It then clears the headings, restores the
 * plain bar and exits.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX.Types;
using DORNEMEX.UI.Screens.Options_TabRoot;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Options_AdjustSettings;

namespace DORNEMEX.UI
{

public class OptionsRunner : AModeRunner
{
    private enum STATE
    {
        OPTIONS_MENU,
        EXIT
    };

    public override IEnumerator Run()
    {
        STATE state = STATE.OPTIONS_MENU;

        while (state != STATE.EXIT)
        {
            switch (state)
            {
            case STATE.OPTIONS_MENU:
                yield return DLCManager.UpdateDLC();
                ModeTopBar.Instance.StartHeading("OPTIONS");
                ModeTopBar.Instance.SetMode(ModeTopBar.BarMode.ON_WITH_SCRIM);
                Options_TabRootHandler options_handler = new Options_TabRootHandler(ScreenSource.OPTIONS);
                yield return MachUIWindowManager.DoScreen(options_handler);
                ModeTopBar.Instance.RemoveAllHeadings();
                ModeTopBar.Instance.SetMode(ModeTopBar.BarMode.ON);
				state = STATE.EXIT;
                break;
            }

            // Wait one frame after each state before the loop checks for EXIT.
            yield return null;
        }
    }
}

} // End namespace
