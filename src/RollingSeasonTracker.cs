/*
 * Keeps, per participant, a rolling window of the last five results and sums their points. A batch
 * runs StartAddingResults, then AddResult for each participant, then FinishAddingResults. The
 * start call bumps a counter and each added participant is stamped with it. The finish call then
 * drops every participant not stamped in that batch. Lookups by id create an empty entry when the
 * id is missing, so reads never fail but can add entries.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;

public class RollingSeasonTracker : IRollingSeasonTracker
{
    /// <summary>
    /// Batch counter, compared with each entry's stamp in FinishAddingResults.
    /// </summary>
    private int m_uniq;
    private Dictionary<ParticipantId, ParticipantRollingSeasonData> m_dict = new Dictionary<ParticipantId, ParticipantRollingSeasonData>();

    class ParticipantRollingSeasonData
    {
        const int EVENT_CNT = 5;
        private RollingSeasonEvent[] m_events;
        private int m_uniq;

        public ParticipantRollingSeasonData()
        {
            m_events = new RollingSeasonEvent[EVENT_CNT];
        }

        public void AddResult(TrackId track_id, ParticipantId id, int place, IStageResultHandler srh)
        {
            // Shifting first drops the oldest result in slot 0 and frees slot 4 for the new one.
            shift_array_elements();
            int prev_points = 0;
            if (srh != null)
                prev_points = srh.FindTotalAccruedStagePoints(id);
            // Stored points are the participant's accrued stage points from srh plus the default
            // schedule's points for the place. With a null srh, only the place points count.
            int points = prev_points + get_points_for_place(place);
            m_events[EVENT_CNT-1] = new RollingSeasonEvent(track_id, place, points);
        }

        public void Clear()
        {
            for (int idx = 0; idx < EVENT_CNT; ++idx)
                m_events[idx] = null;
        }

        /// <summary>
        /// Sums slots 1 to 4 only, and empty slots add 0. For example, points 10, 8, 6, 4, 2 in
        /// slots 0 to 4 give 20.
        /// </summary>
        public int GetTotalPointsExcludingOldestEvent()
        {
            int total_points = 0;
            for (int idx = 1; idx < EVENT_CNT; ++idx)
            {
                RollingSeasonEvent e = m_events[idx];
                if (e != null)
                    total_points += e.Points;
            }
            return total_points;
        }

        public IList<RollingSeasonEvent> GetList()
        {
            // Read-only view over the live array, so later results show through it and unfilled
            // slots are null.
            return Array.AsReadOnly<RollingSeasonEvent>(m_events);
        }

        public void UpdateUniq(int uniq)
        {
            m_uniq = uniq;
        }

        public bool UniqMatches(int uniq)
        {
            return m_uniq == uniq;
        }

        private void shift_array_elements()
        {
            // Afterwards slots 3 and 4 hold the same event until AddResult overwrites slot 4.
            for (int idx = 1; idx < EVENT_CNT; ++idx)
                m_events[idx-1] = m_events[idx];
        }

        private static int get_points_for_place(int place)
        {
            return LeagueManager.GetCurrentLeagueInfo().
                miscData.GetDefaultPointsSchedule().GetPointsForResult(place, true);
        }
    }

    ///// IRollingSeasonTracker interface implementation
    void IRollingSeasonTracker.StartAddingResults()
    {
        ++m_uniq;
    }

    void IRollingSeasonTracker.AddResult(ParticipantId id, TrackId track_id, int place, IStageResultHandler srh)
    {
        ParticipantRollingSeasonData prsd = get_or_create_entry(id);
        prsd.AddResult(track_id, id, place, srh);
        prsd.UpdateUniq(m_uniq);
    }

    void IRollingSeasonTracker.FinishAddingResults()
    {
        List<ParticipantId> removals = new List<ParticipantId>();
        // Ids are collected first because removing from a Dictionary while enumerating it throws.
        foreach (KeyValuePair<ParticipantId, ParticipantRollingSeasonData> kvp in m_dict)
        {
            if (kvp.Value.UniqMatches(m_uniq) == false)
                removals.Add(kvp.Key);
        }
        for (int idx = 0; idx < removals.Count; ++idx)
            ((IRollingSeasonTracker)this).Remove(removals[idx]);
    }

    int IRollingSeasonTracker.GetTotalPoints(ParticipantId id)
    {
        // An unknown id gets a new zero-point entry. Unless AddResult stamps it, a later
        // FinishAddingResults normally removes that entry.
        return get_or_create_entry(id).GetTotalPointsExcludingOldestEvent();
    }

    IList<RollingSeasonEvent> IRollingSeasonTracker.GetList(ParticipantId id)
    {
        return get_or_create_entry(id).GetList();
    }

    void IRollingSeasonTracker.Remove(ParticipantId id)
    {
        if (m_dict.ContainsKey(id))
            m_dict.Remove(id);
    }

    void IRollingSeasonTracker.Clear()
    {
        m_dict.Clear();
    }
    
    private ParticipantRollingSeasonData get_or_create_entry(ParticipantId id)
    {
        if (m_dict.ContainsKey(id))
            return m_dict[id];

        ParticipantRollingSeasonData prsd = new ParticipantRollingSeasonData();
        m_dict.Add(id, prsd);
        return prsd;
    }
}
