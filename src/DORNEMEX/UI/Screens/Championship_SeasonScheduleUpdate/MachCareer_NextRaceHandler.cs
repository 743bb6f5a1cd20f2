/*
 * Shows a popup that moves from a finished event to the next one on the season schedule. The
 * constructor stores the week's calendar days, the starting weekday and the race result. mach_init
 * fills the card with the event on that weekday and the player's finishing place. mach_update then
 * plays PresentResult and SlideOff, redraws the card with the career's current event day, adds a
 * showcase sponsor logo if needed, and plays SlideOn. season_length is set in mach_init and reused
 * by mach_update, so init has to run first.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Championship_SeasonScheduleUpdate
{
    public class Career_SeasonScheduleUpdateHandler : AMachScreenHandler<Championship_SeasonScheduleUpdateReturn>
    {
        private DayOfWeek m_starting_day;
        private List<CalendarDay> m_current_week_schedule;
        private RaceResultDisplay m_race_results_display;
        /// <summary>
        /// Number of entries in the current league's season schedule. Both event cards use it as
        /// the total.
        /// </summary>
        private int season_length;

        public Career_SeasonScheduleUpdateHandler(DayOfWeek startingDay, int currentWeek, List<CalendarDay> currentWeekSchedule, RaceResultDisplay rrd) : base(typeof(Championship_SeasonScheduleUpdate).ToString(), HandlerAction.HA_PRESENT)
        {
            m_starting_day = startingDay;
            m_current_week_schedule = currentWeekSchedule;
            m_race_results_display = rrd;
        }

        /// <summary>
        /// Always returns true, which asks for this screen to be presented as a popup.
        /// </summary>
        protected override bool? override_as_popup()
        {
            return true;
        }

        override protected void mach_init()
        {
            ICareerProgress careerProgress = get_career_progress();
            ICareerCompany careerCompany = get_career_company();
            LeagueId leagueId = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            season_length = careerProgress.GetSeasonProgressByLeague(leagueId).GetSeasonSchedule().Count;
            m_screen.DoImmediateAction("ShowDarkener", false);
            // The first day of the week is the fallback when no day matches m_starting_day, and
            // the loop stops at the first match. Example: with days Mon..Sun and a Wednesday
            // start, index 2 is used. An empty schedule throws here.
            CalendarDay currentDay = m_current_week_schedule[0];

            for (int i = 0; i < m_current_week_schedule.Count; i++)
            {
                if (m_current_week_schedule[i].dayOfWeek == m_starting_day)
                {
                    currentDay = m_current_week_schedule[i];
                    break;
                }
            }

            // upNext and isAnimated are false, so the first card is static and shows the starting
            // day's event. raceIdx is -1 if the event is not in that league's schedule.
            m_screen.DoImmediateAction("UpdateEvent", new SeasonEventDisplayParams(
                currentDay.todaysEvent, currentDay.leagueLogo, $"Season {careerCompany.GetSeasonCount()}", get_race_idx(currentDay.eventsLeague, currentDay.todaysEvent), season_length, false, currentDay.isShowcase, false));

            // finishPos is zero-based, so a winner with finishPos 0 is shown as 1.
            m_screen.DoImmediateAction("SetResult", m_race_results_display.finishPos + 1);

            // Clears the sponsor logo, so one appears only when mach_update finds a showcase next
            // race.
            m_screen.DoImmediateAction("SetShowcaseSponsor", (Sprite)null);
        }

        override protected IEnumerator mach_update()
        {
            // Each animation is awaited, so the result shows in full and slides off before the
            // card is redrawn.
            yield return m_screen.DoAction("PresentResult");
            yield return m_screen.DoAction("SlideOff");

            ICareerProgress careerProgress = get_career_progress();
            ICareerCompany careerCompany = get_career_company();

            // The event day is read again from career progress rather than from the week list, so
            // this card shows the event that is now current.
            CalendarDay currentDay = careerProgress.GetCurrentEventDay();
            SeasonEventDisplayParams evtParams = new SeasonEventDisplayParams(currentDay.todaysEvent,
                currentDay.leagueLogo, $"Season {careerCompany.GetSeasonCount()}",
                get_race_idx(currentDay.eventsLeague, currentDay.todaysEvent), season_length, true, currentDay.isShowcase, true);

            m_screen.DoImmediateAction("UpdateEvent", evtParams);

            if (careerProgress.IsNextRaceShowcase())
            {
                ShowcaseDisplay showcaseDisplay = careerProgress.GetShowcaseByEventId(currentDay.eventsLeague, currentDay.todaysEvent.id);
                // Uses the first sponsor in the list, so a showcase needs at least one sponsor.
                m_screen.DoImmediateAction("SetShowcaseSponsor", showcaseDisplay.currentSeriesSponsors[0].logo);
            }

            yield return m_screen.DoAction("SlideOn");

            SetReturnValue(new Championship_SeasonScheduleUpdateReturn(HandlerAction.HA_UNPRESENT));
        }

        override public Championship_SeasonScheduleUpdateReturn GetExitValue()
        {
            return new Championship_SeasonScheduleUpdateReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Zero-based position of the race in the series schedule, matched by event id. Returns -1
        /// when there is no match.
        /// </summary>
        int get_race_idx(LeagueId series, IEventInfo race)
        {
            return get_career_progress().GetSeasonProgressByLeague(series).GetSeasonSchedule().FindIndex(se => se.eventInfo.id == race.id);
        }

        ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }

        ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    }

    /// <summary>
    /// Payload for the "UpdateEvent" action, describing one event card.
    /// </summary>
    public struct SeasonEventDisplayParams
    {
        public IEventInfo eventInfo;
        public Sprite seriesLogo;
        public int raceIdx;
        public int seasonLength;
        public bool upNext;
        public bool isFinished;
        public string seasonName;
        public bool isShowcase;
        public bool isAnimated;
        public SeasonEventDisplayParams(IEventInfo event_info, Sprite series_logo, string season_name, int race_idx, int season_length, bool up_next, bool is_showcase, bool is_animated)
        {
            this.eventInfo = event_info;
            this.seriesLogo = series_logo;
            this.raceIdx = race_idx;
            this.seasonLength = season_length;
            this.upNext = up_next;
            this.isFinished = false;
            this.seasonName = season_name;
            this.isShowcase = is_showcase;
            this.isAnimated = is_animated;
        }

        // This is for full season completion
        public SeasonEventDisplayParams(Sprite series_logo, string season_name)
        {
            // Season-complete card with no event. raceIdx and seasonLength are both 1, and
            // isFinished is true.
            this.eventInfo = null;
            this.seriesLogo = series_logo;
            this.raceIdx = 1;
            this.seasonLength = 1;
            this.upNext = true;
            this.isFinished = true;
            this.seasonName = season_name;
            this.isShowcase = false;
            this.isAnimated = true;
        }
    }
}
