/*
 * Displays the player's career profile: a driver card with a headshot and a car-number image, the
 * player and series names, eight career stat totals and an optional paintkit button prompt. It
 * holds no logic of its own; each part is set through a named immediate action registered in
 * mach_init, so a handler can update any one piece without touching the rest. StatParams carries
 * the stat totals as one payload for "SetStats".
 */
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.Screens.Career_AboutMe
{
    public class Career_AboutMe : AMachScreen
    {
        [SerializeField]
        private Image            m_player_driver_headshot;

        [SerializeField]
        private Image            m_player_driver_number;

        [SerializeField] 
        private TextMeshProUGUI  m_player_name;

        [SerializeField] 
        private TextMeshProUGUI  m_series_name;

        [SerializeField] 
        private ButtonPrompt     m_paintkit_button;

        [SerializeField]
        private CareerStatTotalDisplay m_total_races;
        [SerializeField]
        private CareerStatTotalDisplay m_total_seasons;
        [SerializeField]
        private CareerStatTotalDisplay m_total_poles;
        [SerializeField]
        private CareerStatTotalDisplay m_total_top_20s;
        [SerializeField]
        private CareerStatTotalDisplay m_total_top_10s;
        [SerializeField]
        private CareerStatTotalDisplay m_total_top_5s;
        [SerializeField]
        private CareerStatTotalDisplay m_total_wins;
        [SerializeField]
        private CareerStatTotalDisplay m_total_championships;


        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<StatParams>("SetStats", set_stats);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetName", set_name);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetSeriesName", set_series_name);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowPaintkitButton", show_paintkit_button);
            m_msg_handler_registry.RegisterImmediateAction<IPersona>("SetDriverCard", set_driver_card);
        }

        /// <summary>
        /// Each total display gets a fixed label and the matching field; every display is
        /// independent, so the order of these calls has no effect.
        /// </summary>
        private void set_stats(StatParams  stat_param)
        {
            m_total_races.SetData("Races", stat_param.races);
            m_total_seasons.SetData("Seasons", stat_param.seasons);
            m_total_poles.SetData("Poles", stat_param.poles);
            m_total_top_20s.SetData("Top 20s", stat_param.top20);
            m_total_top_10s.SetData("Top 10s", stat_param.top10);
            m_total_top_5s.SetData("Top 5s", stat_param.top5);
            m_total_wins.SetData("Wins", stat_param.wins);
            m_total_championships.SetData("Championships", stat_param.championships);
        }

        private void set_name(string name)
        {
            m_player_name.text = name;
        }
        private void set_series_name(string series_name)
        {
            m_series_name.text = series_name;
        }

        private void show_paintkit_button(bool show)
        {
            // The prompt's image and text are shown or hidden together by the one flag.
            m_paintkit_button.ShowImageAndText(show);
        }


        /// <summary>
        /// Both sprites come from PersonaAssetWarehouse: the headshot is looked up from the persona
        /// itself and the number image from its id alone. A null persona fails at persona.id.
        /// </summary>
        private void set_driver_card(IPersona persona)
        {
            m_player_driver_headshot.sprite = PersonaAssetWarehouse.GetHeadshot(persona);
            m_player_driver_number.sprite = PersonaAssetWarehouse.GetCarNumberImageByPersonaId(persona.id);
        }
    }

    /// <summary>
    /// A plain mutable value type. The constructor takes races, seasons, poles, top 20s, top 10s,
    /// top 5s, wins and championships in that order; all eight are ints, so callers that swap two
    /// arguments get no compiler error.
    /// </summary>
    public struct StatParams
    {
        public int races;
        public int seasons;
        public int poles;
        public int top20;
        public int top10;
        public int top5;
        public int wins;
        public int championships;

        public StatParams(int _races, int _seasons, int _poles, int top_20, int top_10, int top_5, int _wins, int _championships)
        {
            races           = _races;
            seasons         = _seasons;
            poles           = _poles;
            top20           = top_20;
            top10           = top_10;
            top5            = top_5;
            wins            = _wins;
            championships   = _championships;
        }
    }
}
