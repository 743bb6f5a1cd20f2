/*
 * Fills a newspaper-style career article screen and waits for the player to dismiss it.
 * Career_NewsHeadlinesHandler decides what the article shows. It takes either a
 * CareerNewsDisplayInfo, which is shown as a popup, or a series and event, which uses fixed
 * big-photo text. It sends each value by message name to the Career_NewsHeadlines screen, and the
 * screen copies it onto every matching label or image in all three layouts. The handler hides the
 * buttons during init, shows them after a one-second real-time wait, and then polls accept and
 * cancel each frame to pick its return action.
 */
using System;
using System.Collections;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DORNEMEX.EventData;


namespace DORNEMEX.UI.Screens.Career_NewsHeadlines
{
    /// <summary>
    /// Carries the two values the track picture lookup needs, sent together as the single argument
    /// of "SetBigPhoto".
    /// </summary>
    public struct TrackSelectionPictureData
    {
        public readonly TrackId trackId;
        public readonly TimeOfDay timeOfDay;
        public TrackSelectionPictureData(TrackId _track_id, TimeOfDay _time_of_day)
        {
            trackId = _track_id;
            timeOfDay = _time_of_day;
        }
    }

    /// <summary>
    /// Passive view with no selection logic of its own: every registered action only overwrites
    /// text, sprites or active flags. Values therefore stay until the next call replaces them.
    /// </summary>
    public class Career_NewsHeadlines : AMachScreen
    {
        #region Component References
        [SerializeField] GameObject m_single_driver_article;
        [SerializeField] GameObject m_double_driver_article;
        [SerializeField] GameObject m_big_photo_article;
        [SerializeField] TextMeshProUGUI[] m_headline;
        [SerializeField] TextMeshProUGUI[] m_sub_header;
        [SerializeField] TextMeshProUGUI[] m_article_category;
        [SerializeField] Image[] m_player_driver_headshots;
        [SerializeField] Image[] m_player_driver_numbers;
        [SerializeField] Image[] m_second_driver_headshots;
        [SerializeField] Image[] m_second_driver_numbers;
        [SerializeField] Image m_track_photo;
        [SerializeField] Image m_track_logo;
        [SerializeField] Image[] m_series_logos;
        [SerializeField] TrackSelectionPictures m_track_pictures;
        [SerializeField] ButtonPrompt m_a_button;
        [SerializeField] ButtonPrompt m_b_button;
        #endregion

        /// <summary>
        /// The handler sends "SetSeries" and "SetDriverImage" before the other messages, so those
        /// two are the first values on screen each time.
        /// </summary>
        protected override void mach_init()
        {
            // Basic bindings
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);

            // Register drivecore actions
            m_msg_handler_registry.RegisterImmediateAction<NewsMessageStyle>("SetArticleStyle", set_display_style);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetHeadline", set_headline);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetSubHeader", set_sub_header);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetCategoryText", set_category_text);
            m_msg_handler_registry.RegisterImmediateAction<LeagueId>("SetSeries", set_series);
            m_msg_handler_registry.RegisterImmediateAction<IPersona>("SetDriverImage", set_player_driver_headshot);
            m_msg_handler_registry.RegisterImmediateAction<IPersona>("SetSecondDriverImage", set_second_driver_image);
            m_msg_handler_registry.RegisterImmediateAction<TrackSelectionPictureData>("SetBigPhoto", set_track_photo);
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetSticker", set_logo_sticker);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowButtons", show_buttons);
        }

        /// <summary>
        /// Completes at once; this screen has no interaction animation.
        /// </summary>
        IEnumerator on_interact()
        {
            yield break;
        }

        /// <summary>
        /// The same text goes to every label in the array, so whichever layout is active shows it.
        /// The same holds for the sub-header and category setters below.
        /// </summary>
        void set_headline(string headline_text)
        {
            foreach (var headline in m_headline)
            {
                headline.text = headline_text;
            }
        }

        void set_sub_header(string sub_header_text)
        {
            foreach (var sub_header in m_sub_header)
            {
                sub_header.text = sub_header_text;
            }
        }

        void set_category_text(string category_text)
        {
            foreach (var cat in m_article_category)
            {
                cat.text = category_text;
            }
        }

        /// <summary>
        /// The A and B prompts are always shown or hidden together.
        /// </summary>
        void show_buttons(bool show)
        {
            m_a_button.gameObject.SetActive(show);
            m_b_button.gameObject.SetActive(show);
        }

        /// <summary>
        /// All three layouts are hidden first. A style not matched below leaves them all hidden.
        /// </summary>
        void set_display_style(NewsMessageStyle message_style)
        {
            m_single_driver_article.SetActive(false); m_double_driver_article.SetActive(false); m_big_photo_article.SetActive(false);

            if (message_style == NewsMessageStyle.SINGLE)
            {
                m_single_driver_article.SetActive(true);
            }
            else if (message_style == NewsMessageStyle.DOUBLE)
            {
                m_double_driver_article.SetActive(true);
            }
            else if (message_style == NewsMessageStyle.BIG_PHOTO)
            {
                m_big_photo_article.SetActive(true);
            }
        }

        /// <summary>
        /// Every series logo image gets the logo of the same league, looked up through
        /// LeagueManager.
        /// </summary>
        void set_series(LeagueId desired_series)
        {
            Array.ForEach(m_series_logos, (sl) =>
            {
                sl.sprite = LeagueManager.Instance.GetLeagueInfo(desired_series).logo;
            });
        }

        void set_player_driver_headshot(IPersona persona)
        {
            set_driver_image_helper(persona, m_player_driver_headshots, m_player_driver_numbers);
        }

        void set_second_driver_image(IPersona persona)
        {
            set_driver_image_helper(persona, m_second_driver_headshots, m_second_driver_numbers);
        }

        // Shared by both sets of driver images
        void set_driver_image_helper(IPersona persona, Image[] headshots, Image[] numbers)
        {
            // The headshot and number sprites are looked up once and shared by every image in the
            // two arrays.
            var player_driver_headshot = PersonaAssetWarehouse.GetHeadshot(persona);
            var player_driver_number = PersonaAssetWarehouse.GetCarNumberImageByPersonaId(persona.id);

            // A null or empty array skips its assignments, so a layout without number images still
            // gets its headshots.
            if (headshots != null && headshots.Length > 0)
            {
                Array.ForEach(headshots, (dh) =>
                {
                    dh.sprite = player_driver_headshot;
                });
            }

            if (numbers != null && numbers.Length > 0)
            {
                Array.ForEach(numbers, (dn) =>
                {
                    dn.sprite = player_driver_number;
                });
            }
        }

        void set_track_photo(TrackSelectionPictureData photo_data)
        {
            // Without a picture set assigned, the photo keeps its current sprite.
            if (m_track_pictures != null)
            {
                m_track_photo.sprite = m_track_pictures.GetTrackImage(photo_data.trackId, photo_data.timeOfDay);
            }
        }

        void set_logo_sticker(Sprite logo)
        {
            m_track_logo.sprite = logo;
        }
    }

    /// <summary>
    /// Only wraps the action the handler exits with: HA_BACK, HA_ACCEPT or HA_EXIT.
    /// </summary>
    public class Career_NewsHeadlinesReturn : HandlerReturn
    {
        public Career_NewsHeadlinesReturn(HandlerAction action_to_exit)
            : base(action_to_exit)
        {
        }
    }

    public class Career_NewsHeadlinesHandler : AMachScreenHandler<Career_NewsHeadlinesReturn>
    {
        /// <summary>
        /// Inbox path. With no display info, mach_init takes the big-photo branch and builds the
        /// text from the event. The screen is not treated as a popup.
        /// </summary>
        public Career_NewsHeadlinesHandler(LeagueId series, EventId eventId) : base(typeof(Career_NewsHeadlines).ToString(), HandlerAction.HA_PRESENT)
        {
            m_desired_series = series;
            m_is_popup = false;
            m_news_display_info = null;
            m_event_id = eventId;
        }

        /// <summary>
        /// The headline fallback in set_headline reads the display info's event when its headline
        /// is empty.
        /// </summary>
        public Career_NewsHeadlinesHandler(CareerNewsDisplayInfo newsDisplayInfo) : base(typeof(Career_NewsHeadlines).ToString(), HandlerAction.HA_PRESENT)
        {
            m_desired_series = newsDisplayInfo.league;
            m_is_popup = true;
            m_news_display_info = newsDisplayInfo;
            m_event_id = newsDisplayInfo.eventId;
        }

        /// <summary>
        /// A later message with the same name overwrites an earlier one. For example, the career
        /// persona's headshot set here is replaced below for SINGLE articles that name a persona.
        /// </summary>
        protected override void mach_init()
        {
            m_screen.DoImmediateAction("SetSeries", m_desired_series);

            var player_persona = LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(PersonaId.CAREER_PERSONA_ID);
            m_screen.DoImmediateAction("SetDriverImage", player_persona);

            if (m_news_display_info != null)
            {
                m_screen.DoImmediateAction("SetArticleStyle", m_news_display_info.newsMessageStyle);
                set_headline(m_desired_series, m_news_display_info.headline);
                set_subtitle(m_desired_series, m_news_display_info.subHeadline);

                // Only SINGLE articles swap the main driver image. The second driver image below
                // is set for any style whenever the persona id is valid.
                if(m_news_display_info.newsMessageStyle == NewsMessageStyle.SINGLE && m_news_display_info.persona != null)
                {
                    m_screen.DoImmediateAction("SetDriverImage", LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(m_news_display_info.persona));
                }

                if (PersonaId.IsValid(m_news_display_info.persona))
                {
                    m_screen.DoImmediateAction("SetSecondDriverImage", LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(m_news_display_info.persona));
                }

                // An explicit photo takes priority. Without one, the event's track photo and logo
                // sticker are used. If neither is present, the photo and sticker are left as they
                // were.
                if (m_news_display_info.photo != null)
                {
                    m_screen.DoImmediateAction("SetBigPhoto", m_news_display_info.photo);
                }
                else if (m_news_display_info.eventId != null)
                {
                    set_event_images(m_news_display_info.eventId);
                }
            }
            else // This is if they simply go to the inbox (will always show big photo)
            {
                // Passing null for headline and subtitle forces both fallback texts built from
                // m_event_id and the career persona.
                m_screen.DoImmediateAction("SetArticleStyle", NewsMessageStyle.BIG_PHOTO);
                set_headline(m_desired_series, null);
                set_subtitle(m_desired_series, null);
                set_event_images(m_event_id);
            }

            // Immediately set the screen to not show buttons, and then set it to be after the 1 second thing
            m_screen.DoImmediateAction("ShowButtons", false);
        }

        // ------------------------------ Member/Helper Functions -------------------------------

        protected override IEnumerator mach_update()
        {
            // Allows input for buttons to reappear after 1 second so that you don't accidentally mash through
            yield return new WaitForSecondsRealtime(WAIT_TIME);
            // WaitForSecondsRealtime counts unscaled time, so the one-second delay still ends if
            // time scale is zero.
            m_screen.DoImmediateAction("ShowButtons", true);

            // Alright, allow them to hit buttons
            bool m_should_exit = false;
            // Checked once per frame. Both buttons can fire in the same frame, and because accept
            // is tested after cancel, SetReturnValue receives HA_ACCEPT last.
            while (!m_should_exit)
            {
                if (m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(
                            new Career_NewsHeadlinesReturn(HandlerAction.HA_BACK)
                            );

                    m_should_exit = true;
                }

                if (m_input_state.ACCEPT_BTN)
                {
                    SetReturnValue(
                            new Career_NewsHeadlinesReturn(HandlerAction.HA_ACCEPT)
                            );

                    m_should_exit = true;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Not used for accept or cancel, which set their own value inside mach_update; it always
        /// builds an HA_EXIT return.
        /// </summary>
        public override Career_NewsHeadlinesReturn GetExitValue() // Runs after mach_update or cancel
        {
            return new Career_NewsHeadlinesReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// True only for the display-info constructor.
        /// </summary>
        protected override bool? override_as_popup()
        {
            return m_is_popup;
        }

        /// <summary>
        /// Both the big photo and the sticker come from the same event's track. The photo also uses
        /// the event's time of day.
        /// </summary>
        void set_event_images(EventId event_id)
        {
            var event_info = LeagueManager.Instance.GetEventInfoFromAnyLeagueByEventId(event_id);
            m_screen.DoImmediateAction("SetBigPhoto", new TrackSelectionPictureData(event_info.track.id, event_info.timeOfDay));
            m_screen.DoImmediateAction("SetSticker", event_info.track.logoTexture);
        }

        void set_headline(LeagueId series, string headline)
        {
            if (!String.IsNullOrEmpty(headline))
            {
                m_screen.DoImmediateAction("SetHeadline", headline);
            }
            else
            {
                var event_info = LeagueManager.Instance.GetEventInfoFromAnyLeagueByEventId(m_event_id);
                // For example, a track whose fullName is "X" produces "X To Host Prestigious
                // Sponsor Showcase". A null or empty headline falls back to this text.
                string cur_track_name = event_info.track.fullName + " To Host Prestigious Sponsor Showcase";

                m_screen.DoImmediateAction("SetHeadline", cur_track_name);
            }
        }

        void set_subtitle(LeagueId series, string subheader)
        {
            if (!String.IsNullOrEmpty(subheader))
            {
                m_screen.DoImmediateAction("SetSubHeader", subheader);
            }
            else
            {
                var career = get_career_progress();
                var player_persona = GSProxy.gameState.GetGameDataProvider().personaList.GetById(PersonaId.CAREER_PERSONA_ID);
                // The fallback reads the career persona's driverName from the game data provider's
                // persona list, not from LeagueManager.
                string sub_header = "Sponsors excited as sensational unsigned rookie " + player_persona.driverName + " set to make professional debut";
                m_screen.DoImmediateAction("SetSubHeader", sub_header);
            }
        }

        ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }

        // ------------------------------ Instance Variables -------------------------------

        LeagueId m_desired_series;
        /// <summary>
        /// Set only by the constructors and read by override_as_popup.
        /// </summary>
        bool m_is_popup;
        CareerNewsDisplayInfo m_news_display_info;
        EventId m_event_id;

        /// <summary>
        /// Seconds of real time before the buttons appear and input is accepted.
        /// </summary>
        const float WAIT_TIME = 1.0f;
    }
}
