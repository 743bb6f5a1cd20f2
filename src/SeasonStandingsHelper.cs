/*
 * Turns the season standing state into an array of DriverStandingsInfo for display. The array
 * follows chase standings while the player is in the chase and points order otherwise.
 * get_participant_standings_info fetches the rows and gives participants found in the car list
 * their car's number sprite, then get_standings converts each row, using its index as the place.
 * The public helpers also report the player's zero-based place and the chase cutoff index that
 * separates advancing rows from the elimination zone.
 */
using System;
using UnityEngine;
using Overlay;

using DORNEMEX;
using DORNEMEX.GameState;

public class SeasonStandingsHelper
{
    const int MAX_DRIVERS_IN_SEASON = 40;

    public class DriverStandingsInfo
    {
        
        public int position;
        public string number;
        public Sprite numTexture;
        public PersonaId personaId;
        public ParticipantId participantId;
        public string driver;
        public int wins;
        public int plusMinusPoints;
        public int championshipPoints;
        public int playoffPoints;
        public bool advancing;
    }

    private static DriverStandingsInfo get_driver_standing(int position, SPParticipantStandingsDisplayRow standings_info)
    {
        DriverStandingsInfo driverStandingsInfo = new DriverStandingsInfo();

        // Positions are one-based: the first row becomes position 1.
        driverStandingsInfo.position = position + 1;
        ISeasonStandingState standing_state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
        driverStandingsInfo.personaId = standings_info.personaId;
        driverStandingsInfo.participantId = standings_info.participantId;
        driverStandingsInfo.driver = standings_info.driverName;
        driverStandingsInfo.number = standings_info.driverNumber;
        driverStandingsInfo.numTexture = standings_info.LookupDriverNumberImg();
        // In the chase, wins, plus-minus and advancing come from the current bracket. Outside it,
        // wins is the season total, plusMinusPoints keeps its default of 0 and advancing stays
        // false.
        driverStandingsInfo.wins = standing_state.IsPlayerInChase() ? standings_info.winsInCurrentBracket : standings_info.winTotal;
        driverStandingsInfo.championshipPoints = standings_info.championshipPoints;
        driverStandingsInfo.playoffPoints = standings_info.unappliedPlayoffPoints;
        driverStandingsInfo.advancing = false;

        if (standing_state.IsPlayerInChase())
        {
            driverStandingsInfo.plusMinusPoints = standings_info.plusMinus;
            driverStandingsInfo.wins = standings_info.winsInCurrentBracket;
            driverStandingsInfo.advancing = standings_info.advancing;      
        }

        return driverStandingsInfo;
    }

    // -------------------------------------------------------------------------

    private static DriverStandingsInfo[] get_standings(SPParticipantStandingsDisplayRow[] standings_infos)
    {
        DriverStandingsInfo[] acc = new DriverStandingsInfo[standings_infos.Length];
        // Output entries keep the input order, so index n becomes position n + 1.
        for (int n = 0; n < standings_infos.Length; n++)
        {
            acc[n] = get_driver_standing(n, standings_infos[n]);
        }
        return acc;
    }

    private static int get_chase_cutoff_index()
    {
        ISeasonStandingState standing_state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();

        if (standing_state.IsPlayerInChase())
        {
            // Index of the last row that is not eliminated: 16 bracket drivers with 4 eliminated
            // gives 11, so rows 0 to 11 are at or above the cutoff. Returns -1 when the player is
            // not in the chase.
            return standing_state.SeasonGetCurrentBracketTotalDrivers() - 1 - standing_state.GetEliminationCount();
        }

        return -1;
    }

    private static int get_chase_cuttoff_thresh(ISPParticipantStandingsInfo[] standings_infos)
    {
        // Points of the driver at the cutoff row, or -1 outside the chase.
        int cuttoff_idx = get_chase_cutoff_index();
        if (cuttoff_idx < 0)
        {
            return -1;
        }

        return standings_infos[cuttoff_idx].championshipPoints;
    }

    // -------------------------------------------------------------------------
    
    private static int find_car_idx_from_participant_id(ParticipantId participant_id)
    {
        CarList car_list = CarList.GetGlobal();
        // Linear search that returns the first car whose passport has this participant id, or -1
        // if none does.
        for (int n = 0; n < car_list.Count(); n++)
        {
            if (car_list[n].passport.participant_id == participant_id)
            {
                return n;
            }
        }
        return -1;
    }
    
    private static SPParticipantStandingsDisplayRow[] get_participant_standings_info()
    {
        ISeasonStandingState standing_state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
        SPParticipantStandingsDisplayRow[] standings_info
            = standing_state.IsPlayerInChase() ? standing_state.GetChaseSortedStandings() : standing_state.GetPointsSortedStandings();
        
        int num_displays = standings_info.Length;
        for (int n = 0; n < num_displays; n++)
        {
            CarList car_list = CarList.GetGlobal();
            int car_idx = find_car_idx_from_participant_id(standings_info[n].participantId);
            // Participants without a car in the car list keep their own number image. The override
            // is applied to the rows the state returned, before get_standings reads
            // LookupDriverNumberImg for each of them.
            if (car_idx >= 0)
            {
                ICarAppearance appearance = CarAppearanceManager.GetCarAppearance(car_list[car_idx].passport.appearance_id);
                standings_info[n].SetDriverNumberImgOverride(appearance.car_number_sprite);
            }
        }
        return standings_info;
    }

    // -------------------------------------------------------------------------

    public static DriverStandingsInfo[] MakeSeasonStandings()
    {

        return get_standings(get_participant_standings_info());
    }
    
    public static DriverStandingsInfo[] MakeChaseStandings()
    {

        ISeasonStandingState standing_state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
        
        SPParticipantStandingsDisplayRow[] standings_infos = get_participant_standings_info();
        // Array.Resize copies the rows into an array sized to the current bracket, so a longer
        // standings list keeps only its first entries.
        Array.Resize(ref standings_infos, standing_state.SeasonGetCurrentBracketTotalDrivers());
        return get_standings(standings_infos);
    }

    // -------------------------------------------------------------------------

    public static int GetPlayerPos()
    {
        ISeasonStandingState standing_state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
        // Returns the points place outside the chase and the bracket place inside it;
        // DORNEMEXStandingsHelper compares this value with zero-based row indexes.
        if (!standing_state.IsPlayerInChase())
        {
            return standing_state.GetPlayerPointsPos();
        }

        return standing_state.GetPlayerBracketPos();
    }

    public static int GetNumDriversToEliminate()
    {
        ISeasonStandingState standing_state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
        // The count of drivers eliminated from the current bracket, as the standing state reports
        // it.
        return standing_state.GetEliminationCount();
    }

    public static int GetChaseCutoffIdx()
    {
        return get_chase_cutoff_index();
    }
}
