/*
 * Fills a lifetime statistics popup from a LifetimeStatsBundle that arrives through the "SetStats"
 * message registered in mach_init. Each of the ten stats has three serialized parts: a value text,
 * a label text and a CanvasGroup whose alpha dims the whole entry when the stat is empty.
 * set_stats writes all three parts for each stat in turn. Counts get pluralized labels, while win
 * rate and average finish show "--" instead of a number when there is nothing to report.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using UnityEngine;
using TMPro;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Popups.CareerCompany_LifetimeStats
{
    public class CareerCompany_LifetimeStats : AMachScreen
    {
        /// <summary>
        /// Value texts, one per stat. Each pairs with the matching _label text and _cg group below.
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_seasons;
        [SerializeField] private TextMeshProUGUI m_races;
        [SerializeField] private TextMeshProUGUI m_championships;
        [SerializeField] private TextMeshProUGUI m_wins;
        [SerializeField] private TextMeshProUGUI m_top5s;
        [SerializeField] private TextMeshProUGUI m_top10s;
        [SerializeField] private TextMeshProUGUI m_top20s;
        [SerializeField] private TextMeshProUGUI m_poles;
        [SerializeField] private TextMeshProUGUI m_average_finish;
        [SerializeField] private TextMeshProUGUI m_win_rate;
        [SerializeField] private TextMeshProUGUI m_seasons_label;
        [SerializeField] private TextMeshProUGUI m_races_label;
        [SerializeField] private TextMeshProUGUI m_championships_label;
        [SerializeField] private TextMeshProUGUI m_wins_label;
        [SerializeField] private TextMeshProUGUI m_top5s_label;
        [SerializeField] private TextMeshProUGUI m_top10s_label;
        [SerializeField] private TextMeshProUGUI m_top20s_label;
        [SerializeField] private TextMeshProUGUI m_poles_label;
        [SerializeField] private TextMeshProUGUI m_average_finish_label;
        [SerializeField] private TextMeshProUGUI m_win_rate_label;
        /// <summary>
        /// Fading these groups rather than the texts dims a value and its label together.
        /// </summary>
        [SerializeField] private CanvasGroup m_seasons_cg;
        [SerializeField] private CanvasGroup m_races_cg;
        [SerializeField] private CanvasGroup m_championships_cg;
        [SerializeField] private CanvasGroup m_wins_cg;
        [SerializeField] private CanvasGroup m_top5s_cg;
        [SerializeField] private CanvasGroup m_top10s_cg;
        [SerializeField] private CanvasGroup m_top20s_cg;
        [SerializeField] private CanvasGroup m_poles_cg;
        [SerializeField] private CanvasGroup m_average_finish_cg;
        [SerializeField] private CanvasGroup m_win_rate_cg;

        protected override void mach_init()
        {
            // The handler sends the bundle under this exact name, so renaming either side breaks
            // the link.
            m_msg_handler_registry.RegisterImmediateAction<LifetimeStatsBundle>("SetStats", set_stats);
        }

        /// <summary>
        /// A stat with data gets full opacity, and one that is zero or unset gets 0.2, so empty
        /// stats stay visible but recede.
        /// </summary>
        void set_stat_alpha(CanvasGroup cg, bool nonzero_stat)
        {
            cg.alpha = (nonzero_stat) ? 1f : 0.2f;
        }

        /// <summary>
        /// Overwrites every text and alpha on each call, so sending the message again fully
        /// refreshes the popup. The eight counts share one pattern: the value comes from
        /// MakeCountString, the label is a fixed noun plus PluralSuffix for the count, and the
        /// entry is dimmed unless the count is positive.
        /// </summary>
        void set_stats(LifetimeStatsBundle stats)
        {
            m_seasons.text = StringUtil.MakeCountString(stats.seasons);
            m_seasons_label.text = "Season" + StringUtil.PluralSuffix(stats.seasons);
            set_stat_alpha(m_seasons_cg, stats.seasons > 0);

            m_races.text = StringUtil.MakeCountString(stats.races);
            m_races_label.text = "Race" + StringUtil.PluralSuffix(stats.races);
            set_stat_alpha(m_races_cg, stats.races > 0);

            m_championships.text = StringUtil.MakeCountString(stats.championships);
            m_championships_label.text = "Championship" + StringUtil.PluralSuffix(stats.championships);
            set_stat_alpha(m_championships_cg, stats.championships > 0);

            m_wins.text = StringUtil.MakeCountString(stats.wins);
            m_wins_label.text = "Win" + StringUtil.PluralSuffix(stats.wins);
            set_stat_alpha(m_wins_cg, stats.wins > 0);

            m_top5s.text = StringUtil.MakeCountString(stats.top5s);
            m_top5s_label.text = "Top 5" + StringUtil.PluralSuffix(stats.top5s);
            set_stat_alpha(m_top5s_cg, stats.top5s > 0);

            m_top10s.text = StringUtil.MakeCountString(stats.top10s);
            m_top10s_label.text = "Top 10" + StringUtil.PluralSuffix(stats.top10s);
            set_stat_alpha(m_top10s_cg, stats.top10s > 0);

            m_top20s.text = StringUtil.MakeCountString(stats.top20s);
            m_top20s_label.text = "Top 20" + StringUtil.PluralSuffix(stats.top20s);
            set_stat_alpha(m_top20s_cg, stats.top20s > 0);

            m_poles.text = StringUtil.MakeCountString(stats.poles);
            m_poles_label.text = "Pole" + StringUtil.PluralSuffix(stats.poles);
            set_stat_alpha(m_poles_cg, stats.poles > 0); 

            // Win rate is a fraction scaled to a rounded percent. For example, 0.42 becomes 42 and
            // is shown with a half-size percent sign through TextMeshPro rich text. With no wins
            // it shows "--" and is dimmed, whatever winRate holds.
            if(stats.wins > 0)
            {
                m_win_rate.text = string.Format("{0}<size=50%>%</size>", Mathf.RoundToInt(stats.winRate * 100f));
            }
            else
            {
                m_win_rate.text = "--";
            }
            m_win_rate_label.text = "Win Rate";
            set_stat_alpha(m_win_rate_cg, (stats.wins > 0));

            // Any average below 1 is treated as having no finishes and shows "--". From 1 up,
            // MakeOrdinalString renders it as a place.
            if (stats.averageFinish >= 1)
            {
                m_average_finish.text = StringUtil.MakeOrdinalString(stats.averageFinish);
            }
            else
            {
                m_average_finish.text = "--";
            }
            m_average_finish_label.text = "Average Finish";
            set_stat_alpha(m_average_finish_cg, (stats.averageFinish >= 1));
        }
    }
}
