/*
 * Looks up event infos in the game data provider's event list, which is fetched again from the
 * game state on every call. The per-track queries scan the whole list in order and match on each
 * event's track id.
 */
using DORNEMEX.GameData;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Utilitiy for fetching valid track events from a generic event list
    /// </summary>
    public static class EventListUtil
    {
        private static IGameDataProvider get_data_provider()
        {
            return GSProxy.gameState.GetGameDataProvider();
        }

        /// <summary>
        /// Returns the event_idx-th match, counting from zero, in list order. For example, with
        /// tracks A, B, A, A, asking for A at index 1 returns list entry 2. A negative or too large
        /// index returns null.
        /// </summary>
        public static IEventInfo GetEventInfoAtTrack(TrackId track_id, int event_idx)
        {
            IEventList event_list = get_data_provider().eventList;
            int result_idx = 0;
            for (int evt_idx = 0; evt_idx < event_list.Count; evt_idx++)
            {
                if (event_list[evt_idx].track.id == track_id)
                {
                    if (result_idx++ == event_idx)
                    {
                        return event_list[evt_idx];
                    }
                }
            }

            return null;
        }

        public static int GetEventCountAtTrack(TrackId track_id)
        {
            IEventList event_list = get_data_provider().eventList;
            int event_count = 0;
            for (int evt_idx = 0; evt_idx < event_list.Count; evt_idx++)
            {
                if (event_list[evt_idx].track.id == track_id)
                {
                    ++event_count;
                }
            }
            return event_count;
        }

        public static IEventInfo GetEventInfo(EventId event_id)
        {
            return get_data_provider().eventList.GetById(event_id);
        }
    }
}
