/*
 * Feeds a finished career race into the summary popup and plays its reveal in a fixed order.
 * mach_init pushes all the data through immediate actions before calling base.mach_init, and keeps
 * the incentive result for later. mach_update then presents the position, the incentive, and money
 * and fans counted together. It plays the damage panel only when m_is_owner_race is set, and
 * pauses briefly in realtime between steps. Last, it shows the buttons, sets HA_UNPRESENT as the
 * return value and waits for accept or cancel.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;

using DORNEMEX.GameState;


namespace DORNEMEX.UI.Screens.Popups.Career_RaceSummary_Popup
{
   public class Career_RaceSummary_PopupReturn : HandlerReturn
   {
      public Career_RaceSummary_PopupReturn(HandlerAction action_to_exit) : base(action_to_exit) {}
   }


   public class Career_RaceSummary_PopupHandler : AMachScreenHandler<Career_RaceSummary_PopupReturn>
   {
      private RaceResultDisplay m_race_result;
      private IncentiveResultDisplay m_incentive_result;
      /// <summary>
      /// Gates both the chassis data in mach_init and the damage steps in mach_update. The two must
      /// agree, because UpdateChassis relies on the wear figures that SetChassis computes.
      /// </summary>
      private bool m_is_owner_race;

      /// <summary>
      /// These delays are in seconds and are used with WaitForSecondsRealtime, so Time.timeScale
      /// does not stretch them.
      /// </summary>
      private const float TRANSITION_DONE_WAIT_TIME = 0.9f;
      private const float RESPONSE_DELAY = 0.4f;
      private const float PRESENTATION_DELAY = 0.1f;

      public Career_RaceSummary_PopupHandler(RaceResultDisplay race_result, bool is_owner_race, HandlerAction action_to_enter) :
         base(typeof(Career_RaceSummary_Popup).ToString(), action_to_enter)
      {
         m_race_result = race_result;
         m_is_owner_race = is_owner_race;
      }

      protected override void mach_init()
      {
         m_screen.DoImmediateAction<string>("SetTitle", m_race_result.eventInfo.track.trackName);
        
         m_screen.DoImmediateAction<int>("SetFinish", m_race_result.finishPos);

         ICareerProgress progress = get_career_progress();
         // Kept so mach_update can compare the first goal's current and initial successes.
         m_incentive_result = progress.GetIncentiveResult();
         m_screen.DoImmediateAction<IncentiveResultDisplay>("SetIncentive", m_incentive_result);
         
         m_screen.DoImmediateAction<UpdateBasicsParams>("SetMoney", new UpdateBasicsParams(m_race_result.moneyStart, m_race_result.moneyGained()));
         m_screen.DoImmediateAction<UpdateBasicsParams>("SetFans", new UpdateBasicsParams(m_race_result.fanStart, m_race_result.fansGained()));

         // Sent in every case, so a false value hides the damage panel.
         m_screen.DoImmediateAction<bool>("DisplayDamageReturnState", m_is_owner_race);

         if (m_is_owner_race)
         {
            m_screen.DoImmediateAction<ReturnDamageState>("SetDamageReturnState", m_race_result.returnDamageState);

            ICareerProgress cp = get_career_progress();
            LeagueId curLeague = LeagueManager.GetCurrentLeagueId();
            // All three performance figures and the installed parts come from the player's bay in
            // the current league.
            int player_bay = cp.GetPlayerBayIndex(curLeague);

            UpdateChassisParams chassisParams = new UpdateChassisParams(
               m_race_result.chassisBeforeRace,
               m_race_result.chassisAfterRace,
               cp.GetTotalInstalledPerformance(curLeague, player_bay),
               cp.GetMaxInstalledPerformance(curLeague, player_bay),
               cp.GetMaxPossiblePerformance(curLeague, player_bay),
               cp.GetInstalledCarParts(curLeague, player_bay)
               );
            m_screen.DoImmediateAction<UpdateChassisParams>("SetChassis", chassisParams);
         }

         // Called last, after every Set action has filled the screen.
         base.mach_init();
      }

      protected override System.Collections.IEnumerator mach_transition_on()
      {
         // The buttons stay hidden through the transition and the whole reveal, until mach_update
         // shows them.
         m_screen.DoImmediateAction<bool>("DisplayButtons", false);
         yield return base.mach_transition_on();
      }

      protected override System.Collections.IEnumerator mach_update()
      {
         yield return new WaitForSecondsRealtime(TRANSITION_DONE_WAIT_TIME);

         //finish position
         yield return m_screen.DoAction("PresentPosition");
         yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);

         //incentives
         yield return m_screen.DoAction("PresentIncentive");
         yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);
         // success is true only when the first goal's current successes exceed its initial
         // successes.
         yield return m_screen.DoAction<UpdateIncentiveParams>("UpdateIncentive", new UpdateIncentiveParams(
            m_incentive_result.currentNumberOfRacesCompleted,
            (m_incentive_result.goals[0].currentGoal.successes > m_incentive_result.goals[0].initialGoal.successes)
         ));
         yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);

         //money + fans
         yield return m_screen.DoAction("PresentMoneyAndFans");
         yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);

         // Money and fans count at the same time, and this step ends only after both have
         // finished.
         List<IEnumerator> finish_anims = new List<IEnumerator>();
         finish_anims.Add(m_screen.DoAction<UpdateBasicsParams>("CountMoney", new UpdateBasicsParams(m_race_result.moneyStart, m_race_result.moneyGained())));
         finish_anims.Add(m_screen.DoAction<UpdateBasicsParams>("CountFans", new UpdateBasicsParams(m_race_result.fanStart, m_race_result.fansGained())));
         yield return ParallelCoroutine.StartCoroutine(finish_anims);
         yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);

         //damage
         if (m_is_owner_race)
         {
            yield return m_screen.DoAction("PresentDamageDisplay");
            yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);
            yield return m_screen.DoAction<ChassisDisplay>("UpdateChassis", m_race_result.chassisAfterRace);
            yield return new WaitForSecondsRealtime(PRESENTATION_DELAY);
         }

         //wait post-animation players for input
         yield return new WaitForSecondsRealtime(RESPONSE_DELAY);
         m_screen.DoImmediateAction<bool>("DisplayButtons", true);
         // Set before the wait loop, so the return value is already in place when the loop ends.
         SetReturnValue(new Career_RaceSummary_PopupReturn(HandlerAction.HA_UNPRESENT));
         bool should_exit = false;
         while (!should_exit)
         {
            // Either button ends the loop; yield null makes the check run once per frame.
            if (m_input_state.ACCEPT_BTN || m_input_state.CANCEL_BTN)
            {
               should_exit = true;
            }
            yield return null;
         }
      }

      protected override System.Collections.IEnumerator mach_transition_off()
      {
         yield return base.mach_transition_off();
      }

      public override Career_RaceSummary_PopupReturn GetExitValue()
      {
         // Reports HA_EXIT, which differs from the HA_UNPRESENT set at the end of mach_update.
         return new Career_RaceSummary_PopupReturn(HandlerAction.HA_EXIT);
      }

      private ICareerProgress get_career_progress()
      {
         return GSProxy.gameState.GetCareerProgress();
      }
   }
}
