/*
 * Helpers for the lap-update overlay. Static queries turn the race's stage configuration into
 * laps-remaining counts and captions. The component plays the present and unpresent sounds and
 * shows itself through an Animator trigger. StartTransition activates the object and fires the
 * trigger, and NotifyLapUpdateComplete deactivates it again.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.Utility;
using DORNEMEX.AudioSystem;

public class VSLapPanelHelper : VisualComponent
{

    public static int GetLapsToGo(DORNEMEXGameMaster gm, PhysType.LCarStats cs)
    {
        VSCurrentLapPanel.CurrentLapInfo cli = VSCurrentLapPanel.CalculateCurrentLapInfo(gm, cs.cur_lap);
        // The current lap still counts as to go: with 10 laps and the car on lap 3 this gives 10 -
        // 3 + 1 = 8.
        return cli.num_laps - cli.cur_lap + 1;
    }

    public static string GetLapsToGoTextForStage(int stage, int laps)
    {
        PhysType.StageStatus ss = DORNEMEXGameMaster.GetGlobal().GetStageStatus();
        // The stage is only named for a non-final stage of an enabled configuration, and it is
        // shown one-based. With three stages, stage 1 reads "Remaining in Stage 2" while stage 2
        // falls through to the plain caption.
        if (ss.cfg.IsEnabled() && stage < ss.cfg.stage_cnt - 1)
        {
            return string.Format("{0} Lap{1} Remaining in Stage {2}", laps, laps.PluralSuffix(), stage + 1);
        }
        return string.Format("{0} Lap{1} Remaining", laps, laps.PluralSuffix());
    }

    public static string GetLapsToGoText(int laps)
    {
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        int stage = gm.GetStageStatus().cur_stage;

        return GetLapsToGoTextForStage(stage, laps);

    }

    public static int GetLapsInStage(int stage)
    {
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        PhysType.StageConfiguration c = gm.GetStageStatus().cfg;

        // With stages disabled, or with a stage index past the last one, the whole race length is
        // returned.
        if (!c.IsEnabled() || stage >= c.stage_cnt)
        {
            return gm.GetNumLaps();
        }
        else if (stage < (c.stage_cnt - 1)) // non-final stage
        {
            int last_end_lap = 0;
            if (stage > 0)
            {
                last_end_lap = c.end_lap[stage - 1];
            }

            // Counts the laps after the previous stage's end lap up to and including this one. With
            // end_lap {20, 45}, stage 0 gives 20-0 = 20 and stage 1 gives 45-20 = 25.
            return c.end_lap[stage] - last_end_lap;

        }
        else // final stage
        {
            // The final stage runs from the second-to-last stage's end lap to the end of the race:
            // 100 laps with end_lap {20, 45} gives 100 - 45 = 55.
            int this_end_lap = c.end_lap[c.stage_cnt - 2];
            return gm.GetNumLaps() - this_end_lap;
        }

    }

    public void SignalPresent()
    {
        Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.InRaceUI);
    }

    public void SignalUnpresent()
    {
        Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Unpresent);
    }


    public override IEnumerator StartTransition(Overlay.Vis v, Overlay.TransitionType tt)
    {
        if (v == Overlay.Vis.Off)
        {
            this.gameObject.SetActive(false);
            yield break;
        }

        // Vis.On activates the object and sets "ShowLapUpdate" one frame later; Vis.Off above
        // hides it at once without animating.
        this.gameObject.SetActive(true);
        yield return null;

        GetComponent<Animator>().SetTrigger("ShowLapUpdate");
    }

    /// <summary>
    /// Deactivates the panel, undoing the activation made in StartTransition.
    /// </summary>
    private void NotifyLapUpdateComplete()
    {
        this.gameObject.SetActive(false);
    }
}
