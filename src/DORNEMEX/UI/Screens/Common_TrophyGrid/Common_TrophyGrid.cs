/*
 * The handler builds one TrophyRowDataElement for each distinct track of the current league. It
 * hands the list to the screen through the SetRows action in mach_init, and the screen passes it
 * to its vertical menu along with the trophy levels. Up and down move the selection through
 * registered actions, and cancel returns HA_BACK. The rows are built once, when the handler
 * initialises, and are not rebuilt while the screen is up.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using DORNEMEX.Utility;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_TrophyGrid
{
    /// <summary>
    /// The trophy room: one row a track of the current league with the player's races, wins and
    /// trophies on it.
    /// </summary>
    public class Common_TrophyGrid : AMachScreen
    {
        [SerializeField] private TrophyVerticalMenuController m_trophy_list;
        [SerializeField] private TrophyLevels m_trophy_levels;

        private void set_rows(List<TrophyRowDataElement> rows)
        {
            // The first row starts selected. An empty list passes a null starting id rather than
            // indexing rows[0].
            string starting_id = rows.Count > 0 ? rows[0].GetId() : null;
            m_trophy_list.Initialize(rows, starting_id, m_anim_system, m_trophy_levels);
        }

        private void select_up()
        {
            m_trophy_list.SelectUp();
        }

        private void select_down()
        {
            m_trophy_list.SelectDown();
        }

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<List<TrophyRowDataElement>>("SetRows", set_rows);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_trophy_list.TransitionOn();
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_trophy_list.TransitionOff();
        }
    }

    public class Common_TrophyGridReturn : HandlerReturn
    {
        public Common_TrophyGridReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    /// <summary>
    /// Lists each track that the current league races on once, in event order. A track whose
    /// events the player may not race yet shows locked. Back leaves the screen.
    /// </summary>
    public class Common_TrophyGridHandler : AMachScreenHandler<Common_TrophyGridReturn>
    {
        public Common_TrophyGridHandler() : base(typeof(Common_TrophyGrid).ToString(), HandlerAction.HA_PRESENT) { }

        private static List<TrophyRowDataElement> make_rows()
        {
            var rows = new List<TrophyRowDataElement>();
            // This list records the track ids that already have a row. A track used by several
            // events appears once, at its first visible event. For example, visible events on
            // tracks A, B, A give rows A and B.
            var tracks = new List<TrackId>();
            LeagueId league = LeagueManager.Instance.GetCurrentLeagueInfo().id;
            ILeagueDataProvider league_data = LeagueManager.Instance.GetLeagueDataProvider(league);

            for (int i = 0; i < league_data.eventList.Count; i++)
            {
                IEventInfo event_info = league_data.eventList[i];
                // A hidden event neither makes a row nor claims its track. So for hidden A, then
                // visible B and A, the rows are B then A.
                if (!EventUtil.IsEventVisibleInEventChoosers(event_info) || tracks.Contains(event_info.track.id))
                {
                    continue;
                }
                tracks.Add(event_info.track.id);

                // The lock state comes only from the first visible event on a track. Later events
                // on the same track are skipped before they are checked.
                bool is_locked = !EventUtil.IsEventUnlocked(event_info);
                TrackRecord record = GSProxy.playerState.GetTrackRecord(league, event_info.track.id, 0);
                // A locked row still carries the player's record and is built with is_locked set.
                // The cast below reaches SetIsEnabled through IMachMenuButtonDisplayable, which
                // disables the locked row.
                var row = new TrophyRowDataElement(event_info.track.trackName, record.races, record.mp_races,
                                                   record.wins, record.mp_wins, record.per_difficulty, is_locked);
                ((IMachMenuButtonDisplayable)row).SetIsEnabled(!is_locked);
                rows.Add(row);
            }
            return rows;
        }

        protected override void mach_init()
        {
            m_screen.DoImmediateAction<List<TrophyRowDataElement>>("SetRows", make_rows());
        }

        protected override IEnumerator mach_update()
        {
            while (true)
            {
                // This is an else-if chain, so only one input is acted on per frame. Up wins over
                // down, and a pressed direction keeps cancel from being handled that frame.
                if (m_input_state.UP)
                {
                    m_screen.DoImmediateAction("SelectUp");
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    // Input is cleared before the return value is set and the loop ends.
                    ClearInput();
                    SetReturnValue(new Common_TrophyGridReturn(HandlerAction.HA_BACK));
                    yield break;
                }
                yield return null;
            }
        }

        public override Common_TrophyGridReturn GetExitValue()
        {
            // An exit forced from outside gives HA_EXIT rather than the player's HA_BACK.
            return new Common_TrophyGridReturn(HandlerAction.HA_EXIT);
        }
    }
}
