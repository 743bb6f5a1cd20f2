/*
 * Groups event data by track for the track selection screens. ConstructTrackList filters events by
 * visibility and by unlock or purchase state, collects them under one TrackSelectionInfo per track
 * id, keeps each track's events ordered by sort value, and sorts the tracks by full name. Each
 * TrackSelectionInfo also keeps a saved index that cycles through its unlocked events.
 * TrackButtonCreationParams and EventDisplayParams carry these lists and per-event display values
 * between callers.
 */
namespace DORNEMEX.UI.Screens.Common_TrackSelection
{
    using System;
    using System.Collections.Generic;

    using DORNEMEX.Utility;

    public struct TrackButtonCreationParams
    {
        public List<TrackSelectionInfo> tlist;
        public TrackId selectedTrack;

        public TrackButtonCreationParams(List<TrackSelectionInfo> tl, TrackId st)
        {
            this.tlist = tl;
            this.selectedTrack = st;
        }
    }

    public class EventDisplayParams
    {
        public IEventInfo eventInfo;
        public bool hasMultipleEvents;
        public int trackRating;
        public int raceCount;
        public int winCount;
        public bool animateNewEvent;

        public EventDisplayParams(IEventInfo event_info, bool has_multiple_events, int track_rating, int race_count, int win_count, bool animate_new_event)
        {
            this.eventInfo = event_info;
            this.hasMultipleEvents = has_multiple_events;
            this.trackRating = track_rating;
            this.raceCount = race_count;
            this.winCount = win_count;
            this.animateNewEvent = animate_new_event;
        }
        /// <summary>
        /// The parameterless form gives no event and zero counts.
        /// </summary>
        public EventDisplayParams()
        {
            eventInfo = null;
            hasMultipleEvents = false;
            trackRating = 0;
            raceCount = 0;
            winCount = 0;
            animateNewEvent = false;
        }
    }

    public class TrackSelectionInfo
    {
        public ITrackInfo trackInfo;
        public List<IEventInfo> eventInfos;
        private int savedIndex;

        public TrackSelectionInfo(ITrackInfo track_info)
        {
            this.trackInfo = track_info;
            this.eventInfos = new List<IEventInfo>();
            this.savedIndex = 0;
        }

        /// <summary>
        /// Inserts before the first event with a larger sort value, so events with equal values
        /// keep their insertion order. Example: with sort values 1, 3, 3, a new 3 goes at the end.
        /// </summary>
        public void AddSortedEvent(IEventInfo ei)
        {
            for (int i = 0; i < eventInfos.Count; i++)
            {
                if (ei.sortValue < eventInfos[i].sortValue)
                {
                    eventInfos.Insert(i, ei);
                    return;
                }
            }
            eventInfos.Add(ei);
        }

        public int GetAccessibleEventCount()
        {
            int count = 0;
            for (int i = 0; i < eventInfos.Count; i++)
            {
                if (is_event_unlocked(eventInfos[i]))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Moves to the next unlocked event, wrapping at the end, and stops back at the starting
        /// index when no other event is unlocked. Example: with three events, index 0 and event 1
        /// locked, the index becomes 2. This needs at least one event, because the modulo divides
        /// by the count.
        /// </summary>
        public void IncrementIndex()
        {
            var initialIndex = savedIndex;
            do {
                savedIndex = (savedIndex + 1) % eventInfos.Count;
            }
            while(!is_event_unlocked(eventInfos[savedIndex]) && savedIndex != initialIndex);
        }

        /// <summary>
        /// Returns the event at the saved index even if it is locked, since the index starts at 0
        /// whatever that event's unlock state.
        /// </summary>
        public IEventInfo GetEvent()
        {
            return eventInfos[savedIndex];
        }

        public bool AreAnyEventsUnlocked()
        {
            foreach (IEventInfo ei in eventInfos)
            {
                if (is_event_unlocked(ei))
                    return true;
            }
            return false;
        }

        public bool ContainsEventID(EventId event_id)
        {
            return eventInfos.Find(ei => ei.id == event_id) != null;
        }
        /// <summary>
        /// An id that is not in the list leaves the saved index unchanged.
        /// </summary>
        public void SetEvent(EventId desired_event)
        {
            int index = eventInfos.FindIndex(ei => ei.id == desired_event);
            if (index >= 0)
            {
                this.savedIndex = index;
            }
        }

        public static int Compare(TrackSelectionInfo a, TrackSelectionInfo b)
        {
            string temp1 = a.trackInfo.fullName;
            string temp2 = b.trackInfo.fullName;

            // String.Compare orders names in the current culture, and a null name sorts before any
            // other.
            return String.Compare(temp1, temp2);
        }

        public static List<TrackSelectionInfo> ConstructTrackList(IEventList el, bool allow_locked_tracks, EventId force_allow_event_id = null)
        {
            List<TrackSelectionInfo> tlist = new List<TrackSelectionInfo>();

            foreach (IEventInfo ei in el)
            {
                if (is_event_hidden_in_event_choosers(ei))
                    continue;

                // && binds tighter than ||, so a locked event passes only when locked tracks are
                // allowed and the event can be purchased. The forced event id passes in every
                // case.
                if (ei.id == force_allow_event_id || is_event_unlocked(ei) || allow_locked_tracks && EventUtil.IsEventAvailableToPurchase(ei))
                {
                    // Events for a track already in the list join its existing entry, so each
                    // track id appears once.
                    TrackSelectionInfo tinfo = tlist.Find(x => x.trackInfo.id == ei.track.id);
                    if (tinfo == null)
                    {
                        tinfo = new TrackSelectionInfo(ei.track);
                        tlist.Add(tinfo);
                    }
                    tinfo.AddSortedEvent(ei);
                }
            }
            tlist.Sort(Compare);
            return tlist;
        }

        private static bool is_event_hidden_in_event_choosers(IEventInfo ei)
        {
            return !EventUtil.IsEventVisibleInEventChoosers(ei);
        }

        private static bool is_event_unlocked(IEventInfo ei)
        {
            return EventUtil.IsEventUnlocked(ei);
        }
    }
}
