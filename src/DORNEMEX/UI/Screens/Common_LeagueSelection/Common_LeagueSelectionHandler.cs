using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_LeagueSelection
{
    /// <summary>
    /// Container struct for passing button info.
    /// </summary>
    public struct ButtonInfo
    {
        public Sprite logo;
        public string label;
        public LeagueId payload;
        public bool is_start;
        public bool is_unlocked;
        public bool is_enabled;
        public bool is_contract;
        public bool has_subtitle;
        public int header_screenshot_idx;
        public int total_tracks;
        public int total_tracks_won;

        /// <summary>
        /// Parameter order differs from field order, and callers pass arguments by position, so
        /// check each position against its parameter name.
        /// </summary>
        public ButtonInfo(Sprite _logo, string _label, bool _is_contract, bool _has_subtitle, int tracks, int tracks_won, int league_header_idx, LeagueId _payload, bool starter, bool unlocked, bool enabled)
        {
            logo = _logo;
            label = _label;
            payload = _payload;
            is_start = starter;
            is_unlocked = unlocked;
            is_enabled = enabled;
            is_contract = _is_contract;
            has_subtitle = _has_subtitle;
            header_screenshot_idx = league_header_idx;
            total_tracks = tracks;
            total_tracks_won = tracks_won;
        }
    }

    /// <summary>
    /// Scene handler for the League Selection menu. Creates / sets up screen sequence for
    /// for operation of the League Selection menu. When operation is complete, returns value of the 
    /// league selected.
    /// </summary>
    public class Common_LeagueSelectionHandler : AMachScreenHandler<Common_LeagueSelectionReturn>
    {
        /// <summary>
        /// Mach sequence initializer.
        /// </summary>
        protected override void mach_init()
        {
            // Grab list of leagues to give to the screen.
            List<ButtonInfo> button_list = new List<ButtonInfo>();

            // Buttons are added in the order ForAllValidLeagues visits leagues.
            LeagueManager.ForAllValidLeagues(delegate (LeagueId league)
            {
                ILeagueInfo info = LeagueManager.Instance.GetLeagueInfo(league);

                Sprite logo = info.logo;
                string label = info.shortName;
                bool starter = LeagueManager.Instance.CurrentLeagueMatches(league);
                bool unlocked = LeagueManager.Instance.LeagueIsUnlocked(league);
                bool contract = !info.isOfficialLeague;
                LeagueId payload = info.id;

                // Rank 0 is used for every track record lookup below.
                int itermediary_rank = 0;

                ILeagueDataProvider leagueDataProvider = LeagueManager.Instance.GetLeagueDataProvider(league);

                // Count total tracks and player's top 1 finishes in league ...
                int totalLeagueTracks = 0;
                int leagueTracksWon = 0;

                List<TrackId> validTracks = new List<TrackId>();
                for (int idx = 0; idx < leagueDataProvider.eventList.Count; idx++)
                {
                    IEventInfo currentEvent = leagueDataProvider.eventList[idx];
                    bool isEventAvailableToPurchase = EventUtil.IsEventAvailableToPurchase(currentEvent);
                    bool shouldRenderEvent = EventUtil.IsEventVisibleInEventChoosers(currentEvent);

                    // A track counts once even when several events use it, and only if one of its
                    // events is both purchasable and visible in event choosers. A league with no
                    // such event gets 0 tracks and 0 wins.
                    if (isEventAvailableToPurchase && shouldRenderEvent && !validTracks.Contains(currentEvent.track.id))
                    {
                        // Found an event that is either available, or we own it
                        validTracks.Add(currentEvent.track.id);
                    }
                }

                for (int idx = 0; idx < validTracks.Count; idx++)
                {
                    totalLeagueTracks += 1;
                    TrackRecord userTrackRecord = GSProxy.playerState.GetTrackRecord(league, validTracks[idx], itermediary_rank);

                    // A track with any win counts once; three wins on one track still add 1.
                    if (userTrackRecord.wins > 0)
                    {
                        leagueTracksWon += 1;
                    }
                }

                // Read before Add, so it equals the button's own position: first league 0, second
                // 1.
                int list_index = button_list.Count;

                // Every league button is passed as enabled, locked ones included.
                button_list.Add(new ButtonInfo(logo, label, contract, false, totalLeagueTracks, leagueTracksWon, list_index, payload, starter, unlocked, true));

            });

            m_screen.DoImmediateAction<List<ButtonInfo>>("SetButtons", button_list);
        }

        /// <summary>
        /// Transition On handler.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        /// <summary>
        /// Main calculation handler.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            // Polled once per frame, handling one input per frame: accept first, then cancel, then
            // left, then right.
            while (!should_exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {
                    // Only emit a you're-trying-to-select-a-locked-league message if the console
                    // this is running on actually supports an in-game store.
                    if (m_screen.GetValue<bool>("GetSelectedLeagueIsLocked"))
                    {
                        // Without a marketplace, accepting a locked league is ignored and the loop
                        // keeps running, so the player stays on this screen.
                        if (CommonPlatformUtils.PlatformHasMarketplace())
                        {
                            Common_LeagueSelectionReturn ret = new Common_LeagueSelectionReturn(HandlerAction.HA_ACCEPT);
                            ret.selection = m_screen.GetValue<LeagueId>("GetReturnValuePayload");
                            ret.goto_store = true;
                            SetReturnValue(ret);
                            should_exit = true;
                        }
                    }
                    else
                    {
                        Common_LeagueSelectionReturn ret = new Common_LeagueSelectionReturn(HandlerAction.HA_ACCEPT);
                        ret.selection = m_screen.GetValue<LeagueId>("GetReturnValuePayload");
                        ret.goto_store = false;
                        SetReturnValue(ret);
                        should_exit = true;
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    // Back carries no selection and no store flag.
                    SetReturnValue(new Common_LeagueSelectionReturn(HandlerAction.HA_BACK_ALT));
                    should_exit = true;
                }
                else if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                }
                else if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                }

                yield return null;

            }

        }

        /// <summary>
        /// Handler return value for exit events.
        /// </summary>
        /// <returns>
        /// A Common_LeagueSelectionReturn intialized to exit.
        /// </returns>
        public override Common_LeagueSelectionReturn GetExitValue()
        {
            // Exit also carries no selection.
            return new Common_LeagueSelectionReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="handlerAction">
        /// Flag to indicate if screen should be defaulted to mach_update().
        /// This is typically HandlerAction.HA_NORMAL.
        /// </param>
        public Common_LeagueSelectionHandler(HandlerAction handlerAction) :
        base(typeof(Common_LeagueSelection).ToString(), handlerAction)
        {
        }
    }

}
