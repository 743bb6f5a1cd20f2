/*
 * Static helpers for multiplayer screens. They look up event sets and their events through the
 * league data provider from the league manager singleton, map session types and tournament classes
 * to labels and sprites, find host and local users in a user list, and compute lap counts and
 * per-class completion counts. The disclaimer path runs as coroutines:
 * MaybeShowTournamentDisclaimer filters the lobby, then ShowTournamentDisclaimer waits on the
 * tournament info request and then on the popup screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Utility.Coroutines;
using WebAPI.Responses;
using IEnumerator = System.Collections.IEnumerator;
	
namespace DORNEMEX.Utility
{
    /// <summary>
    /// Multiplayer supporting methods and general number crunching helper functions(e.g, (+5, -3) rank delta accumulator)
    /// </summary>
    public static class MultiplayerUtil
    {
        // names for the various damage options
        public static readonly string[] DAMAGE_LABELS = new string[] { "Off", "On" };

        // the type of damage we currently support in MP
        public static readonly TrackSettingsConfig.DamageSettings MP_DAMAGE_MODE = TrackSettingsConfig.DamageSettings.LIGHT_DAMAGE;

        // right now, we consider any damage mode != DAMAGE_NONE to be damage on. this function might need to be tweaked to implement "damage only works when aggressiveness is on"
        public static bool IsDamageEnabled(TrackSettingsConfig.DamageSettings d)
        { return d != TrackSettingsConfig.DamageSettings.NO_DAMAGE; }

        /// <summary>
        /// Linear search that returns the first set whose resourceId equals the id, or null if no
        /// set matches.
        /// </summary>
        private static IMultiplayerEventSet find_event_set(IMultiplayerEventSet[] l, string resource_id)
        {
            for (int ii = 0; ii < l.Length; ++ii)
                if (l[ii].resourceId == resource_id)
                    return l[ii];
            return null;
        }

        /// <summary>
        /// Events are filtered in this order: visible in event choosers, then unlocked (skipped
        /// when locked events are included), then contained in the set. The result keeps the league
        /// event list's order.
        /// </summary>
        private static List<IEventInfo> get_events_in_event_set(LeagueId league, IMultiplayerEventSet set, bool include_locked_events)
        {
            EventList el = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).eventList;
            // The league's event count is an upper bound, so the list never needs to grow.
            List<IEventInfo> result = new List<IEventInfo>(el.Count);
            foreach (IEventInfo ei in el)
            {
                if (!EventUtil.IsEventVisibleInEventChoosers(ei))
                    continue;

                if (!include_locked_events && !EventUtil.IsEventUnlocked(ei))
                    continue;

                if (set.ContainsEvent(ei))
                    result.Add(ei);
            }
            return result;
        }

        public static List<IEventInfo> GetAllEventsInEventSet(LeagueId league, IMultiplayerEventSet set)
        {
            return get_events_in_event_set(league, set, true);
        }

        public static List<IEventInfo> GetUnlockedEventsInEventSet(LeagueId league, IMultiplayerEventSet set)
        {
            return get_events_in_event_set(league, set, false);
        }

        public static IMultiplayerEventSet FindEventSetGivenId(string resource_id, LeagueId league)
        {
            // Returns null when the league has no event set with this id.
            IMultiplayerEventSet[] event_sets = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).multiplayerEventSets;
            return find_event_set(event_sets, resource_id);
        }

        public static string ConvertLobbyTypeIntoString(DORNEMEX.NG.NetGameSessionType sessionType)
        {
            switch (sessionType)
            {
            case DORNEMEX.NG.NetGameSessionType.HOST: return "Hosted";
            case DORNEMEX.NG.NetGameSessionType.NORMAL: return "Normal";
            case DORNEMEX.NG.NetGameSessionType.NO_RULES: return "No Rules";
            case DORNEMEX.NG.NetGameSessionType.DUEL: return "Duel";
            // Any other session type yields null, so callers must handle a missing label.
            default: return null;
            }
        }

        public static bool IsLocalUserAlsoHost(IList<DORNEMEX.GameState.INetUser> userList)
        {
            foreach (var user in userList)
            {
                // Returns true only if a single user is both local and master. A local user plus a
                // different master user returns false.
                if (user.isLocalUser && user.isMasterUser)
                    return true;
            }

			return false;
        }

		public static DORNEMEX.GameState.INetUser FindHostUser(IList<DORNEMEX.GameState.INetUser> userList)
		{
			foreach (var user in userList)
			{
				// Returns the first master user in list order, or null if there is none.
				if (user.isMasterUser)
					return user;
			}

			return null;
		}

        public static DORNEMEX.GameState.INetUser FindLocalUser(IList<DORNEMEX.GameState.INetUser> userList)
        {
            foreach (var user in userList)
            {
                if (user.isLocalUser)
                    return user;
            }

            return null;
        }

        /// <summary>
        /// Determine # of laps the given event will be due to the TrackSetting, e.t.c.
        /// </summary>
        /// <param name="ei"></param>
        /// <param name="rl"></param>
        /// <returns></returns>
        public static int GetLapCount(IEventInfo ei, TrackSettingsConfig.RaceLengthType rl)
        {
            // The lap count is resolved in three steps: the race length setting picks its length
            // info, that info gives the lap counts for the event, and the main event laps are
            // taken from those counts.
            return TrackSettingsConfig.GetRaceLengthInfo(rl).GetLapCountForEvent(ei).GetMainEventLaps();
        }

        /// <summary>
        /// Get Rank Sprite
        /// </summary>
        /// <param name="rs_class"></param>
        /// <returns></returns>
        public static Sprite RetrieveMultiplayerCompetitionClassLogo(TournamentClass rs_class)
        {
            // Only Final_A through Final_D have a sprite. Any other class, including Invalid,
            // falls through to null.
            switch (rs_class)
            {
                case TournamentClass.Final_A:
                    return MachStyleSupplier.multiplayerCompetitionARankSprite;
                case TournamentClass.Final_B:
                    return MachStyleSupplier.multiplayerCompetitionBRankSprite;
                case TournamentClass.Final_C:
                    return MachStyleSupplier.multiplayerCompetitionCRankSprite;
                case TournamentClass.Final_D:
                    return MachStyleSupplier.multiplayerCompetitionDRankSprite;
            }

            return null;
        }

        /// <summary>
        /// This array stores the count of finishing positions for a given season
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public static List<int> GetRankCounts(TRNEventInfoResponse r)
        {
            List<int> l = new List<int>(3);
            if (r != null && r.CompletedEventsPerClass != null)
            {
                // At most three entries are copied, and the loop below pads with zeros so the list
                // always has exactly three. For example, {4,2} gives [4,2,0], {1,2,3,5} gives
                // [1,2,3], and a null response gives [0,0,0].
                int num_positions = global::DORNEMEXMath.iMin(3, r.CompletedEventsPerClass.Length);
                for (int ii = 0; ii < num_positions; ++ii)
                    l.Add(r.CompletedEventsPerClass[ii]);
            }

            // this generally shouldn't happen...
            for (int ii = l.Count; ii < 3; ++ii)
                l.Add(0);

            return l;
        }
        /// <summary>
        /// Process the Disclaimer Popup.
        /// </summary>
        /// <param name="league"></param>
        public static IEnumerator ShowTournamentDisclaimer(LeagueId league)
        {
            INetGameModel ngm = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
            // Without a net game model there is no way to request tournament info, so nothing is
            // shown.
            if (ngm == null)
                yield break;

            ProductiveCoroutine<TRNEventInfoResponse> op = new ProductiveCoroutine<TRNEventInfoResponse>(ngm.GetTournamentEventInfo(ngm.GetTournamentIdForLeague(league)));
            // Yielding the ProductiveCoroutine waits for the tournament info request to finish.
            // HasValue then reports whether it produced a response.
            yield return op;

            if (!op.HasValue())
                yield break;

            TRNEventInfoResponse t = op.Value();
            string pidc = t.PopupMessage;
            if (string.IsNullOrEmpty(t.PopupMessage))
                yield break;

            // PopupMessage must have the form "title~message" with exactly one tilde. For example,
            // "Rules~Be fair" gives the title "Rules" and the message "Be fair", while "A~B~C"
            // splits into three parts and shows nothing.
            string[] pidc_strings = pidc.Split('~');

            if (pidc_strings.Length != 2)
                yield break;

            string title = pidc_strings[0];
            string message = pidc_strings[1];
            DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopupHandler h = new DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopupHandler(DORNEMEX.UI.MachUI.HandlerAction.HA_PRESENT, title, message, true);

            // Waits on the enumerator DoScreen returns, so the coroutine does not end before the
            // popup screen does.
            yield return DORNEMEX.UI.MachUI.MachUIWindowManager.DoScreen(h, null);
        }

        /// <summary>
        /// Show the disclaimer for lobbies
        /// </summary>
        /// <param name="lob"></param>
        public static IEnumerator MaybeShowTournamentDisclaimer(INetLobby lob)
        {
            if (lob == null)
                yield break;

            // Lobbies whose tournament class is Invalid get no disclaimer.
            if (lob.tournamentClass == TournamentClass.Invalid)
                yield break;

            // Yielding the inner enumerator hands it to whatever runner drives this coroutine.
            yield return ShowTournamentDisclaimer(lob.league);
        }
    }
}
