/*
 * Shows one career series as a selectable tile: league title, logo, the next track or a finished
 * label, season progress as a fill bar and percentage, the race number, the current standing and
 * car performance. SetData pulls these from the bound data's getters and picks a visual state. The
 * selected flag lives in the overlapping-button animation system, so SetData reads it back from
 * there on a rebind. Start initialises that system before it is driven. SetData accepts null data,
 * which hides the tile and writes placeholder values.
 */
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{

    public class CareerSeriesSelectElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private TMPro.TextMeshProUGUI m_league_title_text;
        [SerializeField] private UnityEngine.UI.Image m_logo_image;
        [SerializeField] private TMPro.TextMeshProUGUI m_track_title_text;
        [SerializeField] private GameObject m_showcase_display;
        [SerializeField] private GameObject m_up_next_display;
        [SerializeField] private TMPro.TextMeshProUGUI m_race_count_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_season_percentage;
        [SerializeField] private FillBar m_season_progression;
        [SerializeField] private TMPro.TextMeshProUGUI m_standings_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_car_performance_text;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        IMachMenuButtonDisplayable m_data = null;

        /// <summary>
        /// Each state sets both the button animation and the progress bar's selected look; only the
        /// disabled state passes true as the bar's second argument.
        /// </summary>
        void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
            m_season_progression.SetSelected(false, false);
        }

        void set_state_to_disabled(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
            m_season_progression.SetSelected(false, true);
        }

        void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
            m_season_progression.SetSelected(true, false);
        }

        /// <summary>
        /// Deselection always animates (instant is false), and it falls back to the disabled look
        /// if the data has since become disabled.
        /// </summary>
        void set_state_to_deselected()
        {
            if (!m_data.IsEnabled())
                set_state_to_disabled(false);
            else
                set_state_to_regular(false);
        }

        void set_data_helper(string league_title, Sprite series_logo, string track_name, bool is_finished, bool is_showcase,
            int race_count, int race_total,
            int standings, int car_perf, int car_perf_max)
        {
            m_league_title_text.text = league_title;
            m_logo_image.sprite = series_logo;
            if(!is_finished)
            {
                m_track_title_text.text = track_name;
                m_up_next_display.SetActive(true);
                m_showcase_display.SetActive(is_showcase);
            } else
            {
                m_track_title_text.text = "Season Finished";
                m_up_next_display.SetActive(false);
                m_showcase_display.SetActive(false);
            }

            // Before the season ends the current race has not been run, so it is not counted. With
            // race_count 4 and race_total 10 the bar fills 3/10 and the text shows "Race 4". Once
            // the season is finished, 10 of 10 fills the bar completely.
            int race_num = is_finished ? race_count : race_count - 1;
            // race_total goes through iMax with 1 so the division below is never by zero.
            int race_max = DORNEMEXMath.iMax(race_total, 1);

            m_season_progression.SetFillBar(race_num, race_max);
            m_season_percentage.text = $"{DORNEMEX.Utility.StringUtil.MakePercentageString((float)race_num / race_max)} Complete";
            m_race_count_text.text = "Race " + race_count;
            // standings is zero-based: 0 is shown as the ordinal of 1, and any negative value
            // shows "--".
            m_standings_text.text = standings >= 0 ? DORNEMEX.Utility.StringUtil.MakeOrdinalString(standings + 1) : "--";
            // The maximum is drawn with a lowered alpha through TextMeshPro rich-text tags.
            m_car_performance_text.text = $"{car_perf}<alpha=#60> / {car_perf_max}</color>";
        }

        void Start()
        {
            m_overlaping_button_anim_sys.Init();
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            if (m_data != null && m_data.IsEnabled())
            {
                // The selected flag is kept by the animation system. A tile rebound while selected
                // re-enters the selected state animated, and an unselected one snaps to regular.
                if (m_overlaping_button_anim_sys.GetSelected())
                    set_state_to_selected(false);
                else
                    set_state_to_regular(true);
            }
            else
            {
                set_state_to_disabled(true);
            }

            gameObject.SetActive(m_data != null && m_data.IsVisible());

            if (m_data != null)
            {
                set_data_helper(m_data.GetTitle(), m_data.GetImage(), m_data.GetSubHeading(),
                    m_data.GetBool(), m_data.GetBool2(),
                    m_data.GetInt(), m_data.GetInt2(),
                    m_data.GetInt3(), m_data.GetInt4(), m_data.GetInt5());
            }
            else
            {
                // Null data still writes placeholder values, so no text from the previous binding
                // stays on screen.
                set_data_helper("", null, "", false, false, 0, 1, 1, 0, 0);
            }
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            // Nesting the animation system's enumerator makes a coroutine caller wait until the
            // interaction animation finishes.
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
        {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
        {
            return m_data.IsVisible();
        }
    }

}
