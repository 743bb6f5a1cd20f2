/*
 * Tracks a signed relationship score for each non-player persona and turns race incidents into
 * score changes. ReportIncidents is the main entry point: it converts each incident into a delta
 * in calc_anger_delta and applies it through adjust_score. It also rebuilds the per-report lists
 * of incidents, pleasantries, and drivers who newly crossed into rival or friend range. Queries
 * read the score table either for the current season's participants or across the whole table,
 * grouping scores into levels 0 to 5 on each side in 20-point steps. Several queries register
 * unknown participants at BASE_SCORE as a side effect. Only the score table is saved and loaded;
 * the per-report lists are not.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX.TrackData;

namespace DORNEMEX.Game
{
    public class RelationManager
    {
        #region Consts

        /// <summary>
        /// Scores at or below MAD_THRESHOLD count as rivals, and scores at or above
        /// FRIENDLY_THRESHOLD count as friends; validate_score is given MAX_ANGER and MAX_FRIENDLY
        /// as the limits for changed scores.
        /// </summary>
        public const int MAD_THRESHOLD = -100;
        public const int FRIENDLY_THRESHOLD = 100;
        public const int BASE_SCORE = 0;
        public const int MAX_ANGER = -140;
        public const int MAX_FRIENDLY = 140;
        public const int MAX_LEVEL = 5;
        
        // no change
        private const int NO_CHANGE = 0;

        // Angery's
        private const int ANGER_SMALL_GAIN = -10;
        private const int ANGER_SMALL_2_GAIN = -20;
        private const int ANGER_MEDIUM_GAIN = -30;
        private const int ANGER_MEDIUM_2_GAIN = -40;
        private const int ANGER_LARGE_GAIN = -60;

        private const int ANGER_DECAY_RATE = 10;

        /// <summary>
        /// Rival level boundaries in 20-point steps; ANGER_LEVEL_5 equals MAD_THRESHOLD, so level 5
        /// is exactly the rival range.
        /// </summary>
        public const int ANGER_LEVEL_1 = -20;
        public const int ANGER_LEVEL_2 = -40;
        public const int ANGER_LEVEL_3 = -60;
        public const int ANGER_LEVEL_4 = -80;
        public const int ANGER_LEVEL_5 = -100;

        //Friends
        private const int FRIENDLY_SMALL_GAIN = 5;
        private const int FRIENDLY_SMALL_2_GAIN = 10;
        private const int FRIENDLY_MEDIUM_GAIN = 15;
        private const int FRIENDLY_LARGE_GAIN = 25;

        /// <summary>
        /// Friend level boundaries mirror the anger levels; FRIENDLY_LEVEL_5 equals
        /// FRIENDLY_THRESHOLD.
        /// </summary>
        public const int FRIENDLY_LEVEL_1 = 20;
        public const int FRIENDLY_LEVEL_2 = 40;
        public const int FRIENDLY_LEVEL_3 = 60;
        public const int FRIENDLY_LEVEL_4 = 80;
        public const int FRIENDLY_LEVEL_5 = 100;

        /// <summary>
        /// Deltas returned by calc_anger_delta; NO_INCIDENT is the small gain granted when the
        /// no-incident chance roll succeeds.
        /// </summary>
        public const int NO_INCIDENT = 5;
        public const int SMALL_PLEASANT = 5;
        public const int SMALL_2_PLEASANT = 10;
        public const int MEDIUM_PLEASANT = 15;
        public const int LARGE_PLEASANT = 25;

        /// <summary>
        /// Negative deltas returned for Mild, Moderate and Severe incidents in calc_anger_delta.
        /// </summary>
        public const int SMALL_INCIDENT = -10;
        public const int MEDIUM_INCIDENT = -30;
        public const int LARGE_INCIDENT = -60;
        public const int COMPLAINT = -20;
        public const int COMPLAINT_LARGE = -40;
        public const int COMPLIMENT = 25;

        // friendly something
        public const int TEAMMATE_GAIN = 5;
        
        #endregion

        #region Privates

        /// <summary>
        /// Serializable container handed out by GetRelationManagerSaveData and accepted back by
        /// NotifyRelationManagerLoad; only the score table goes into it.
        /// </summary>
        [Serializable]
        class RivalManagerSaveable
        {
            public RelationshipPacket[] relationship_scores;
        };

        /// <summary>
        /// Score per persona; a missing key reads as 0 in get_relationship_score and sort_by_score.
        /// </summary>
        Dictionary<PersonaId, int> m_relationship_scores;

        /// <summary>
        /// Number of non-pleasant incidents in the last ReportIncidents call; it is -1 until the
        /// first report after construction or load.
        /// </summary>
        int m_last_incident_count;
        bool m_had_severe_incident;
        List<IncidentPacket> m_last_incident_list;
        List<IncidentPacket> m_last_pleasantry_list;
        /// <summary>
        /// Drivers whose score crossed into rival or friend range inside adjust_score since the
        /// lists were last cleared.
        /// </summary>
        List<PersonaId> m_recent_rival_list;
        List<PersonaId> m_recent_friend_list;

        /// <summary>
        /// Registers a persona only if it is absent, so an existing score is never overwritten;
        /// player personas are never stored here.
        /// </summary>
        private void add_new_driver( PersonaId p_id, int score = BASE_SCORE )
        {
            if (PersonaId.IsPlayerPersonaId(p_id))
                return;

            if (!m_relationship_scores.ContainsKey(p_id))
                m_relationship_scores.Add(p_id, score);
        }

        bool is_rival( PersonaId p_id )
        {
            return m_relationship_scores.ContainsKey(p_id) && m_relationship_scores[p_id] <= MAD_THRESHOLD;
        }

        bool is_friend( PersonaId p_id )
        {
            return m_relationship_scores.ContainsKey(p_id) && m_relationship_scores[p_id] >= FRIENDLY_THRESHOLD;
        }

        /// <summary>
        /// Maps an incident to a score delta. Mild, Moderate and Severe give fixed penalties, while
        /// None and PleasantInteraction depend on the driver's current score.
        /// </summary>
        int calc_anger_delta( IncidentPacket incident )
        {
            switch( incident.incidentType )
            {
                case PhysType.AIIncidentType.None: // percentage chance based on score
                    int val = get_relationship_score(incident.personaId);

                    // Shifts the score by MAX_FRIENDLY and divides by 1400. Score 0 gives 140/1400
                    // = 0.1 and score 140 gives 0.2; at -140 the ratio is 0, and Bound receives
                    // 0.001 as its lower limit.
                    float score_val = (float)( MAX_FRIENDLY + val );

                    float chance_val = score_val / (float)( MAX_FRIENDLY * 10 );

                    chance_val = DORNEMEXMath.Bound(chance_val, 0.001f, 0.2f);

                    float rand = UnityEngine.Random.Range(0f, 1f);

                    // A roll at or under the chance yields NO_INCIDENT (+5), otherwise no change,
                    // so friendlier drivers gain from quiet races more often.
                    if ( rand <= chance_val )
                        return NO_INCIDENT;
                    else
                        return NO_CHANGE;
                case PhysType.AIIncidentType.PleasantInteraction:
                {
                    // Angrier drivers gain less: a score of -60 or lower gives +5, a score up to
                    // -20 gives +10, and anything above gives +15.
                    int test = get_relationship_score(incident.personaId);

                    if ( test <= ANGER_LEVEL_3 )
                        return SMALL_PLEASANT;
                    else if ( test <= ANGER_LEVEL_1 )
                        return SMALL_2_PLEASANT;
                    else
                        return MEDIUM_PLEASANT;
                }
                case PhysType.AIIncidentType.Mild:
                    return SMALL_INCIDENT;
                case PhysType.AIIncidentType.Moderate:
                    return MEDIUM_INCIDENT;
                case PhysType.AIIncidentType.Severe:
                    return LARGE_INCIDENT;
                default:
                    return NO_CHANGE;
            }
        }

        /// <summary>
        /// Applies a delta, records threshold crossings, then stores the result; invalid and player
        /// ids are ignored.
        /// </summary>
        void adjust_score( PersonaId target_driver, int amount )
        {
            if (target_driver == PersonaId.INVALID_PERSONA_ID)
                return;

            if (PersonaId.IsPlayerPersonaId(target_driver))
                return;

            bool has_entry = m_relationship_scores.ContainsKey(target_driver);

            // A driver with no entry starts from 0.
            int prev_score = has_entry ? m_relationship_scores[target_driver] : 0;

            int new_score = prev_score + amount;
            new_score = validate_score( new_score );

            // Only a crossing counts: going from -90 to -110 adds the driver to the rival list,
            // but going from -110 to -120 does not. Because of the else, one change records at
            // most one crossing.
            if ( prev_score > MAD_THRESHOLD && new_score <= MAD_THRESHOLD )
                m_recent_rival_list.Add(target_driver);
            else if ( prev_score < FRIENDLY_THRESHOLD && new_score >= FRIENDLY_THRESHOLD )
                m_recent_friend_list.Add(target_driver);

            if (has_entry)
            {
                m_relationship_scores[target_driver] = new_score;
            }
            else
            {
                // add_new_driver is passed the computed score, so a new entry starts at it rather
                // than at BASE_SCORE.
                add_new_driver(target_driver, new_score);
            }
        }

        /// <summary>
        /// Keeps the result between MAX_ANGER and MAX_FRIENDLY through iMin and iMax; for example,
        /// 130 + 25 becomes 140, and -130 - 60 becomes -140.
        /// </summary>
        int validate_score( int score )
        {
            return DORNEMEXMath.iMax(DORNEMEXMath.iMin(score, MAX_FRIENDLY), MAX_ANGER);
        }

        /// <summary>
        /// Comparison that orders higher scores first and treats drivers with no entry as 0.
        /// </summary>
        int sort_by_score(PersonaId a, PersonaId b)
        {
            int score_a = m_relationship_scores.ContainsKey(a) ? m_relationship_scores[a] : 0;
            int score_b = m_relationship_scores.ContainsKey(b) ? m_relationship_scores[b] : 0;

            return score_b - score_a;
        }

        /// <summary>
        /// Levels 0 to 5 map to their boundary score; any other level falls to NO_CHANGE, which is
        /// 0, the same as level 0.
        /// </summary>
        int convert_anger_level_to_score(int level)
        {
            switch(level)
            {
                case 0:
                    return 0;
                case 1:
                    return ANGER_LEVEL_1;
                case 2:
                    return ANGER_LEVEL_2;
                case 3:
                    return ANGER_LEVEL_3;
                case 4:
                    return ANGER_LEVEL_4;
                case 5:
                    return ANGER_LEVEL_5;
                default:
                    return NO_CHANGE;
            }
        }

        int convert_friend_level_to_score(int level)
        {
            switch (level)
            {
                case 0:
                    return 0;
                case 1:
                    return FRIENDLY_LEVEL_1;
                case 2:
                    return FRIENDLY_LEVEL_2;
                case 3:
                    return FRIENDLY_LEVEL_3;
                case 4:
                    return FRIENDLY_LEVEL_4;
                case 5:
                    return FRIENDLY_LEVEL_5;
                default:
                    return NO_CHANGE;
            }
        }

        /// <summary>
        /// Passes the value to DORNEMEXMath.Map with the MAX_ANGER..MAX_FRIENDLY range and -5..5,
        /// then multiplies it by its own absolute value. A mapped 2.5 thus gives 6.25 and -3 gives
        /// -9, so strong relationships weigh far more than mild ones.
        /// </summary>
        float calc_friend_val(int rep_val)
        {
            float friend_val = DORNEMEXMath.iMin(MAX_FRIENDLY, rep_val);
            friend_val = DORNEMEXMath.iMax(MAX_ANGER, rep_val);

            friend_val = DORNEMEXMath.Map((float)MAX_ANGER, (float)MAX_FRIENDLY, -5f, 5f, friend_val);

            friend_val = friend_val * (friend_val > 0 ? friend_val : -friend_val);

            return friend_val;
        }

        int get_relationship_score(PersonaId driver)
        {
            if (!m_relationship_scores.ContainsKey(driver))
                return 0;

            return m_relationship_scores[driver];
        }

        /// <summary>
        /// Empties all four per-report lists in place, so lists already returned to callers are
        /// emptied too.
        /// </summary>
        void clear_lists()
        {
            m_last_incident_list.Clear();
            m_last_pleasantry_list.Clear();
            m_recent_friend_list.Clear();
            m_recent_rival_list.Clear();
        }

        /// <summary>
        /// Tests whether a score lies in one level band on the given side. Level 0 is the neutral
        /// band -20 &lt; score &lt; 20 on either side, and level 5 is open-ended (score &lt;= -100
        /// or score &gt;= 100). Other levels stop at the next boundary: rival level 2 means -60
        /// &lt; score &lt;= -40, and friend level 3 means 60 &lt;= score &lt; 80.
        /// </summary>
        bool target_score_within_level_range( int test_score, int target_level, bool on_rival_side )
        {
            if ( target_level == 0 )
                return (test_score > convert_anger_level_to_score( target_level + 1 ))
                    && (test_score < convert_friend_level_to_score( target_level + 1 ));

            int target_score = on_rival_side ? convert_anger_level_to_score(target_level) : convert_friend_level_to_score(target_level);

            if ((on_rival_side && target_score == MAD_THRESHOLD) || (!on_rival_side && target_score == FRIENDLY_THRESHOLD))
                return on_rival_side ? (test_score <= target_score) : (test_score >= target_score);

            int next_level_score = on_rival_side ? convert_anger_level_to_score(target_level + 1) : convert_friend_level_to_score(target_level + 1);

            return on_rival_side ? (test_score <= target_score) && (test_score > next_level_score)
                : (test_score >= target_score) && (test_score < next_level_score);
        }

        #endregion


        #region Functions

        public RelationManager()
        {
            m_relationship_scores = new Dictionary<PersonaId, int>();

            // -1 marks that no incidents have been reported yet.
            m_last_incident_count = -1;
            m_had_severe_incident = false;
            m_last_incident_list = new List<IncidentPacket>();
            m_last_pleasantry_list = new List<IncidentPacket>();
            m_recent_friend_list = new List<PersonaId>();
            m_recent_rival_list = new List<PersonaId>();
        }

        /// <summary>
        /// Clears the lists but keeps m_last_incident_count and m_had_severe_incident from the last
        /// report.
        /// </summary>
        public void ClearIncidents()
        {
            clear_lists();
        }

        /// <summary>
        /// Resets the per-report state, then scores each non-player incident in order and sorts it
        /// into the pleasantry list or the incident list.
        /// </summary>
        public void ReportIncidents(List<IncidentPacket> incidents, TrackType trackType)
        {
            m_last_incident_count = 0;
            m_had_severe_incident = false;

            clear_lists();

            for (int i = 0; i < incidents.Count; i++)
            {
                PersonaId target_driver = incidents[i].personaId;

                if (PersonaId.IsPlayerPersonaId(target_driver))
                    continue;

                // On superspeedways a Mild incident is changed to None in the caller's own packet
                // before scoring. It then gets the chance-based gain instead of a penalty and can
                // only be listed as a pleasantry.
                if( trackType == TrackType.SUPERSPEEDWAY && incidents[i].incidentType == PhysType.AIIncidentType.Mild )
                    incidents[i].incidentType = PhysType.AIIncidentType.None;

                int delta = calc_anger_delta(incidents[i]);
                
                adjust_score(target_driver, delta);

                // None and PleasantInteraction entries are kept only when they raised the score,
                // so a failed chance roll leaves no entry.
                if (incidents[i].incidentType == PhysType.AIIncidentType.None || incidents[i].incidentType == PhysType.AIIncidentType.PleasantInteraction) // record all pleasants
                {
                    if( delta > 0 )
                        m_last_pleasantry_list.Add(incidents[i]);
                }
                else
                {
                    m_last_incident_list.Add(incidents[i]); // record last incidents, and adjust relationship meter.
                    ++m_last_incident_count; // keep track of last incidents for stat screen

                    // Stays true once any Severe incident appears in this report.
                    m_had_severe_incident |= ( incidents[i].incidentType == PhysType.AIIncidentType.Severe );
                }
            }
        }

        /// <summary>
        /// Public path for direct score changes, with the same limits and crossing detection that
        /// incidents get.
        /// </summary>
        public void AdjustScore(PersonaId target_driver, int amount)
        {
            adjust_score(target_driver, amount);
        }

        public bool IsPersonaRival(PersonaId p_id)
        {
            return is_rival(p_id);
        }

        public bool IsPersonaFriend(PersonaId p_id)
        {
            return is_friend(p_id);
        }

        /// <summary>
        /// Drivers with no entry count as neutral.
        /// </summary>
        public bool IsPersonaNeutralOrBetter(PersonaId p_id)
        {
            return m_relationship_scores.ContainsKey(p_id) ? m_relationship_scores[p_id] >= BASE_SCORE : true;
        }

        /// <summary>
        /// Lists current participants whose score differs from BASE_SCORE; drivers with no entry or
        /// an exactly neutral score are left out.
        /// </summary>
        public List<RelationshipPacket> GetRelationships( GameState.ISeasonProgress season_progress )
        {
            var racers = new List<RelationshipPacket>();
            var driver_list = season_progress.GetAllParticipantSeasonInfo();

            for (int i = 0; i < driver_list.Count; i++)
            {
                PersonaId diffDriver = driver_list[i].personaId;

                if (PersonaId.IsPlayerPersonaId(diffDriver))
                    continue;

                if (!m_relationship_scores.ContainsKey(diffDriver) || m_relationship_scores[diffDriver] == BASE_SCORE)
                    continue;

                racers.Add(new RelationshipPacket(diffDriver, m_relationship_scores[diffDriver]));
            }

            return racers;
        }

        public int GetRelationshipScore(PersonaId driver)
        {
            return get_relationship_score(driver);
        }

        public int GetRecentIncidentCount()
        {
            return m_last_incident_count;
        }

        /// <summary>
        /// For None or PleasantInteraction, it looks for an exact match in the pleasantry list. For
        /// other types, it matches any recorded incident whose type compares greater than or equal,
        /// so the result depends on the declared order of the enum values.
        /// </summary>
        public bool HadRecentIncidentOfSeverity( PhysType.AIIncidentType severity )
        {
            if( severity == PhysType.AIIncidentType.PleasantInteraction || severity == PhysType.AIIncidentType.None )
                return m_last_pleasantry_list.FindIndex(x => x.incidentType == severity) >= 0;
            else
                return m_last_incident_list.FindIndex(x => x.incidentType >= severity) >= 0;
        }

        /// <summary>
        /// These getters return the live lists, not copies. The lists change on the next
        /// ReportIncidents or ClearIncidents, and NotifyRelationManagerLoad swaps in new list
        /// objects.
        /// </summary>
        public List<IncidentPacket> GetRecentIncidentList()
        {
            return m_last_incident_list;
        }

        public List<IncidentPacket> GetRecentPleasantList()
        {
            return m_last_pleasantry_list;
        }

        public List<PersonaId> GetRecentFriendsList()
        {
            return m_recent_friend_list;
        }

        public List<PersonaId> GetRecentRivalsList()
        {
            return m_recent_rival_list;
        }

        /// <summary>
        /// The incident list is searched first, so a driver with both a hit and a pleasant moment
        /// reports the hit; only the first match in each list is used.
        /// </summary>
        public PhysType.AIIncidentType GetInteractionWith(PersonaId racer)
        {
            int idx = m_last_incident_list.FindIndex(ip => ip.personaId == racer);

            if( idx > -1 ) // check incident list
            {
                return m_last_incident_list[idx].incidentType;
            }
            else // check pleasantry list
            {
                idx = m_last_pleasantry_list.FindIndex(ip => ip.personaId == racer);

                if( idx > -1 )
                {
                    return m_last_pleasantry_list[idx].incidentType;
                }
                else // else return none
                {
                    return PhysType.AIIncidentType.None;
                }
            }
        }

        /// <summary>
        /// This is the on-track sorting.
        /// </summary>
        public List<PersonaId> GetRivalsByAngerLevel(int anger_level, GameState.ISeasonProgress season_progress )
        {
            // Cumulative filter over every known participant at or below the level's boundary.
            // Level 2 also returns drivers at levels 3 to 5, and level 0 returns everyone at or
            // below 0.
            int target_score = convert_anger_level_to_score(anger_level);

            var racers = new List<PersonaId>();

            var driver_list = season_progress.GetAllParticipantSeasonInfo();

            for( int i = 0; i < driver_list.Count; i++ )
            {
                PersonaId diffDriver = driver_list[i].personaId;

                if (PersonaId.IsPlayerPersonaId(diffDriver))
                    continue;

                // Participants with no entry are skipped here rather than registered.
                if (!m_relationship_scores.ContainsKey(diffDriver))
                    continue;

                if( m_relationship_scores[diffDriver] <= target_score )
                    racers.Add(diffDriver);
            }

            return racers;
        }

        /// <summary>
        /// This is the off-track sorting. It sorts all rivals across all leagues instead of the current one, as this is the only sorting method that is league-agnostic.
        /// </summary>
        public List<PersonaId> GetRivalsByAngerLevelInAnyLeague( int anger_level )
        {
            // Scans the whole score table, so drivers outside the current season are included.
            int target_score = convert_anger_level_to_score(anger_level);

            var racers = new List<PersonaId>();

            foreach( var driver in m_relationship_scores )
            {
                if (driver.Value <= target_score)
                    racers.Add(driver.Key);
            }

            return racers;
        }

        /// <summary>
        /// Exact band query using target_score_within_level_range. Participants with no entry are
        /// first registered at BASE_SCORE so the indexer below finds them, which changes the table
        /// as a side effect.
        /// </summary>
        public List<RelationshipPacket> GetRivalsAtAngerLevel( int anger_level, GameState.ISeasonProgress season_progress )
        {
            var racers = new List<RelationshipPacket>();

            var driver_list = season_progress.GetAllParticipantSeasonInfo();

            for (int i = 0; i < driver_list.Count; i++)
            {
                PersonaId diffDriver = driver_list[i].personaId;

                if (PersonaId.IsPlayerPersonaId(diffDriver))
                    continue;

                if (!m_relationship_scores.ContainsKey(diffDriver))
                    add_new_driver(diffDriver);

                if( target_score_within_level_range( m_relationship_scores[diffDriver], anger_level, true ) )
                    racers.Add(new RelationshipPacket(diffDriver, m_relationship_scores[diffDriver]));
            }

            return racers;
        }

        public List<RelationshipPacket> GetFriendsByFriendLevel( int friend_level, GameState.ISeasonProgress season_progress )
        {
            // Cumulative like GetRivalsByAngerLevel, but it registers participants with no entry,
            // and at level 0 it returns everyone at or above 0.
            int target_score = convert_friend_level_to_score(friend_level);

            var racers = new List<RelationshipPacket>();

            var driver_list = season_progress.GetAllParticipantSeasonInfo();

            for (int i = 0; i < driver_list.Count; i++)
            {
                PersonaId diffDriver = driver_list[i].personaId;

                if (PersonaId.IsPlayerPersonaId(diffDriver))
                    continue;

                if (!m_relationship_scores.ContainsKey(diffDriver))
                    add_new_driver(diffDriver);

                if (m_relationship_scores[diffDriver] >= target_score)
                    racers.Add(new RelationshipPacket(diffDriver, m_relationship_scores[diffDriver]));
            }

            return racers;
        }

        public List<RelationshipPacket> GetFriendsByFriendLevelInAnyLeague( int friend_level )
        {
            int target_score = convert_friend_level_to_score(friend_level);

            var racers = new List<RelationshipPacket>();

            foreach (var driver in m_relationship_scores)
            {
                if (driver.Value >= target_score)
                {
                    racers.Add(new RelationshipPacket(driver.Key, driver.Value));
                }
            }

            return racers;
        }

        /// <summary>
        /// Friend-side counterpart of GetRivalsAtAngerLevel, with the same registration side
        /// effect.
        /// </summary>
        public List<RelationshipPacket> GetFriendsAtFriendLevel( int friend_level, GameState.ISeasonProgress season_progress )
        {
            var racers = new List<RelationshipPacket>();

            var driver_list = season_progress.GetAllParticipantSeasonInfo();

            for (int i = 0; i < driver_list.Count; i++)
            {
                PersonaId diffDriver = driver_list[i].personaId;

                if (PersonaId.IsPlayerPersonaId(diffDriver))
                    continue;

                if (!m_relationship_scores.ContainsKey(diffDriver))
                    add_new_driver(diffDriver);

                if( target_score_within_level_range( m_relationship_scores[diffDriver], friend_level, false ) )
                    racers.Add(new RelationshipPacket(diffDriver, m_relationship_scores[diffDriver]));
            }

            return racers;
        }

        /// <summary>
        /// Counts table entries in one band; at level 0 the side flag makes no difference.
        /// </summary>
        public int GetDriverCountAtLevelInAllLeagues( bool on_rival_side, int level )
        {
            int num = 0;

            foreach( var driver in m_relationship_scores )
            {
                if( target_score_within_level_range( driver.Value, level, on_rival_side ) )
                    ++num;
            }

            return num;
        }

        /// <summary>
        /// Returns the level without its side, testing friend bands first. For example, 25 gives 1,
        /// -70 gives 3 (at or below -60 but above -80), and anything strictly between -20 and 20
        /// gives 0.
        /// </summary>
        public int ConvertScoreToLevel( int score )
        {
            if (score >= FRIENDLY_LEVEL_5)
                return 5;
            else if (score >= FRIENDLY_LEVEL_4)
                return 4;
            else if (score >= FRIENDLY_LEVEL_3)
                return 3;
            else if (score >= FRIENDLY_LEVEL_2)
                return 2;
            else if (score >= FRIENDLY_LEVEL_1)
                return 1;
            else if (score <= ANGER_LEVEL_5)
                return 5;
            else if (score <= ANGER_LEVEL_4)
                return 4;
            else if (score <= ANGER_LEVEL_3)
                return 3;
            else if (score <= ANGER_LEVEL_2)
                return 2;
            else if (score <= ANGER_LEVEL_1)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Each friend counts +1 and each rival -1 across the whole table, so ten friends and four
        /// rivals give 6.
        /// </summary>
        public int CalcReputation()
        {
            int rep_score = 0;

            foreach ( var driver in m_relationship_scores )
            {
                if (driver.Value >= FRIENDLY_THRESHOLD)
                    ++rep_score;

                if (driver.Value <= MAD_THRESHOLD)
                    --rep_score;
            }

            return rep_score;
        }

        /// <summary>
        /// Sums calc_friend_val over personas that already have an entry and rounds the total; a
        /// persona without an entry is registered at BASE_SCORE and adds nothing this call.
        /// </summary>
        public int CalcFriendScore( List<Persona> personas )
        {
            float friend_score = 0f;
            for (int i = 0; i < personas.Count; ++i)
            {
                if( !PersonaId.IsPlayerPersonaId( personas[i].assetId ) )
                {
                    if( m_relationship_scores.ContainsKey(personas[i].id) )
                        friend_score += calc_friend_val(m_relationship_scores[personas[i].id]);
                    else
                        add_new_driver(personas[i].id);
                }
            }

            return UnityEngine.Mathf.RoundToInt(friend_score);
        }

        // because this reads only one hop (curr score), there's no need for recursion, a simple loop will do.
        public bool HasRivalsInList( List<Persona> personas )
        {
            for (int i = 0; i < personas.Count; ++i)
            {
                if (is_rival(personas[i].id))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Registers each new non-player participant at BASE_SCORE; existing scores carry over
        /// between seasons unchanged.
        /// </summary>
        public void NotifyStartNewSeason( GameState.ISeasonProgress season_progress )
        {
            var driver_list = season_progress.GetAllParticipantSeasonInfo();

            for ( int i = 0; i < driver_list.Count; i++ )
            {
                if (m_relationship_scores.ContainsKey(driver_list[i].personaId))
                    continue;

                if (PersonaId.IsPlayerPersonaId(driver_list[i].personaId))
                    continue;

                add_new_driver(driver_list[i].personaId);
            }
        }

        /// <summary>
        /// Gives TEAMMATE_GAIN to each non-player team member who has no entry in the last incident
        /// list. It therefore reads the list built by ReportIncidents and should be called after
        /// it; a null team does nothing.
        /// </summary>
        public void AdjustTeammateRelations( GameState.ITeamDisplay team )
        {
            if (team == null) return;

            for (int i = 0; i < team.members.Count; i++)
            {
                if (PersonaId.IsPlayerPersonaId(team.members[i].id))
                    continue;

                int incident_idx = m_last_incident_list.FindIndex(ip => ip.personaId == team.members[i].id);

                if (incident_idx < 0)
                    adjust_score(team.members[i].id, TEAMMATE_GAIN);
            }
        }

        #region Save and Load

        // Id Driver
        // int score - all scores
        public object GetRelationManagerSaveData()
        {
            // Copies every score pair into an array; incident lists, counts and flags are not
            // saved.
            var save_data = new RivalManagerSaveable();

            List<RelationshipPacket> rel_list = new List<RelationshipPacket>();

            foreach( KeyValuePair<PersonaId, int> driver in m_relationship_scores )
            {
                rel_list.Add(new RelationshipPacket(driver.Key, driver.Value));
            }

            save_data.relationship_scores = rel_list.ToArray();

            return save_data;
        }

        public bool NotifyRelationManagerLoad( object data )
        {
            // Null data or data of the wrong type returns false before any state is reset.
            var save_data = data as RivalManagerSaveable;

            if (save_data == null)
                return false;

            // Per-report state is rebuilt as new, empty list objects.
            m_last_incident_count = -1;
            m_had_severe_incident = false;
            m_last_incident_list = new List<IncidentPacket>();
            m_last_pleasantry_list = new List<IncidentPacket>();
            m_recent_rival_list = new List<PersonaId>();
            m_recent_friend_list = new List<PersonaId>();

            m_relationship_scores.Clear();

            // A duplicate persona id in the saved array makes Dictionary.Add throw partway
            // through, when the table has already been cleared.
            for (int i = 0; i < save_data.relationship_scores.Length; i++)
            {
                // The table is cleared first, so the loaded entries replace any earlier scores.
                // Loaded scores are not passed through validate_score.
                m_relationship_scores.Add( save_data.relationship_scores[i].personaId, save_data.relationship_scores[i].relationshipScore );
            }

            return true;
        }

        #endregion

        #endregion
    }
}
