/*
 * Gathers the career company's lifetime totals into a LifetimeStatsBundle, hands it to the
 * CareerCompany_LifetimeStats screen, then waits for the player to close the popup. Game state is
 * read once, in mach_init, so the popup shows a snapshot that does not change while it is open.
 * Closing with cancel gives an HA_BACK return.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Screens.Popups.CareerCompany_LifetimeStats
{
    /// <summary>
    /// Return value for the popup. It carries only the exit action.
    /// </summary>
    public class CareerCompany_LifetimeStatsReturn : HandlerReturn
    {
        public CareerCompany_LifetimeStatsReturn(HandlerAction action_on_exit) : base(action_on_exit) { }
    }

    /// <summary>
    /// Plain value bundle passed through the "SetStats" message and copied on each pass.
    /// averageFinish is a whole place number, and winRate is a fraction that the screen multiplies
    /// by 100 for display.
    /// </summary>
    public struct LifetimeStatsBundle
    {
        public int seasons;
        public int races;
        public int championships;
        public int wins;
        public int top5s;
        public int top10s;
        public int top20s;
        public int poles;
        public int averageFinish;
        public float winRate;

        public LifetimeStatsBundle(int _seasons, 
                                    int _races,
                                    int _championships,
                                    int _wins,
                                    int _top5s,
                                    int _top10s,
                                    int _top20s,
                                    int _poles,
                                    int _average_finish,
                                    float _win_rate)
        {
            seasons = _seasons;
            races = _races;
            championships = _championships;
            wins = _wins;
            top5s = _top5s;
            top10s = _top10s;
            top20s = _top20s;
            poles = _poles;
            averageFinish = _average_finish;
            winRate = _win_rate;
        }
    }

    public class CareerCompany_LifetimeStatsHandler : AMachScreenHandler<CareerCompany_LifetimeStatsReturn>
    {
        /// <summary>
        /// Binds to the screen by its type name and enters with HA_PRESENT.
        /// </summary>
        public CareerCompany_LifetimeStatsHandler() : base(typeof(CareerCompany_LifetimeStats).ToString(), HandlerAction.HA_PRESENT) { }

        protected override void mach_init()
        {
            var car_com = get_career_company();
            // Argument order must match the bundle constructor. All but the last argument are int,
            // so a swap would still compile but show stats under the wrong labels.
            LifetimeStatsBundle stats = new LifetimeStatsBundle(
                car_com.GetSeasonCount(),
                car_com.CalcTotalRaces(),
                car_com.CalcTotalChampionshipWins(),
                car_com.CalcTotalWins(),
                car_com.CalcTotalTop5s(),
                car_com.CalcTotalTop10s(),
                car_com.CalcTotalTop20s(),
                car_com.CalcTotalPoleQualifies(),
                car_com.CalcAverageFinish(),
                car_com.CalcTotalWinRate()
                );

            // The stats reach the screen before base.mach_init runs.
            m_screen.DoImmediateAction("SetStats", stats);
            base.mach_init();
        }

        /// <summary>
        /// Polls input once per frame. Only cancel ends the loop, and every other button is
        /// ignored.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while (!should_exit)
            {
                if (m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new CareerCompany_LifetimeStatsReturn(HandlerAction.HA_BACK));
                    should_exit = true;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Reports HA_EXIT, which is distinct from the HA_BACK the input loop sets when the player
        /// cancels.
        /// </summary>
        public override CareerCompany_LifetimeStatsReturn GetExitValue()
        {
            return new CareerCompany_LifetimeStatsReturn(HandlerAction.HA_EXIT);
        }

        private ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }
    }
}
