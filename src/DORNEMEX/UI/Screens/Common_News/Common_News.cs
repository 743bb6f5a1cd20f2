/*
 * Shows the newsfeed as a horizontal menu of stories with a detail panel for the selected one. On
 * init the screen copies every NewsfeedManager item into a NEWS_STORY, decoding its image bytes
 * into a texture and sprite, builds one menu element and one button per item, and sets m_has_news,
 * which gates every menu call. The handler exits at once when the feed is empty; otherwise, on
 * each pass it reads input, scrolls the body text, moves the menu and then asks the screen for the
 * selected payload so it can redraw the panel through SetNewsData. Images made here are destroyed
 * when the screen transitions off or the news is rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebAPI.Responses;

namespace DORNEMEX.UI.Screens.Common_News
{
    /// <summary>
    /// Story index plus whether the panel change animates; the parameterless form means index 0
    /// without animation.
    /// </summary>
    public class NewsDisplayParams
    {
        public int newsIdx;
        public bool animateNewEvent;

        public NewsDisplayParams(
            int news_idx,
            bool animate_new_event
            )
        {
            this.newsIdx = news_idx;
            this.animateNewEvent = animate_new_event;
        }
        public NewsDisplayParams()
        {
            this.newsIdx = 0;
            this.animateNewEvent = false;
        }
    }

    public class Common_News : MachUI.AMachScreen
    {
        [SerializeField]
        private ElementControllers.MachElementControllers.MachNewsHorizontalMenuController m_horizontal_menu;
        private List<Elements.MachElements.MachNewsMenuDataElement> m_news_menu_data_list = new List<Elements.MachElements.MachNewsMenuDataElement>();
        private List<NEWS_STORY> m_news_stories = new List<NEWS_STORY>();

        [SerializeField]
        private GameObject m_button_to_dupe;
        [SerializeField]
        private SpriteCrossFade m_cur_news_image;
        [SerializeField]
        private TextMeshProUGUI m_cur_news_title;
        [SerializeField]
        private TextMeshProUGUI m_cur_news_info;
        [SerializeField]
        private TextMeshProUGUI m_cur_news_body;
        [SerializeField]
        private Elements.MachTextScroller m_news_scroller;

        [SerializeField]
        private Animator m_screen_animator;

        private DORNEMEXAnimator news_screen_transition_on;
        private DORNEMEXAnimator news_screen_transition_off;

        /// <summary>
        /// One story's display data; news_image is a sprite this screen creates and later destroys.
        /// </summary>
        public class NEWS_STORY
        {
            public Sprite news_image;
            public string news_title;
            public string news_info;
            public string news_body;
        }

        #region News specific functions

        /// <summary>
        /// True only after a non-empty feed has initialized the menu; while false the menu is never
        /// touched and get_selected_payload returns -1.
        /// </summary>
        private bool m_has_news = false;

        private void set_news_data(NewsDisplayParams news_display)
        {
            // Out-of-range indices, such as -1 when there is no news, leave the panel image and
            // text as they were; the scroller is reset in every case.
            if (news_display.newsIdx >= 0 && news_display.newsIdx < m_news_stories.Count)
            {
                m_cur_news_image.SetNewImage(m_news_stories[news_display.newsIdx].news_image, news_display.animateNewEvent);
                m_cur_news_title.text = m_news_stories[news_display.newsIdx].news_title;
                m_cur_news_info.text = m_news_stories[news_display.newsIdx].news_info;
                m_cur_news_body.text = m_news_stories[news_display.newsIdx].news_body;
            }
            m_news_scroller.ResetPos();
        }

        private void select_news_item(int news_idx)
        {
            set_news_data(new NewsDisplayParams(news_idx, true));
            if (m_has_news)
            {
                // The id string matches the payload.ToString() used when the element was built, so
                // index 2 selects the element made with "2".
                m_horizontal_menu.SetSelectedById(news_idx.ToString());
            }
        }

        /// <summary>
        /// Moves only the menu; the handler redraws the panel afterwards through display_news.
        /// </summary>
        private void select_left()
        {
            if (m_has_news)
            {
                m_horizontal_menu.SelectLeft();
            }
        }

        private void select_right()
        {
            if (m_has_news)
            {
                m_horizontal_menu.SelectRight();
            }
        }

        /// <summary>
        /// Written as coroutines because they are registered with RegisterAction; each one scrolls
        /// and ends at once.
        /// </summary>
        private IEnumerator scroll_news_down()
        {
            m_news_scroller.ScrollDown();
            yield break;
        }

        private IEnumerator scroll_news_up()
        {
            m_news_scroller.ScrollUp();
            yield break;
        }

        private int get_selected_payload()
        {
            if (m_has_news)
            {
                return m_horizontal_menu.GetSelectedPayload<int>();
            }
            return -1;
        }

        private Elements.MachElements.MachNewsMenuDataElement make_data_element(
                    string title,
                    string author,
                    Sprite news_pic,
                    int payload)
        {
            // The payload as text is the element's first argument, the same string
            // select_news_item later passes to SetSelectedById; the three true flags are the same
            // for every story.
            Elements.MachElements.MachNewsMenuDataElement data_element = new Elements.MachElements.MachNewsMenuDataElement(
                payload.ToString(),
                title,
                author,
                news_pic,
                true,
                true,
                true);
            data_element.SetPayload(payload);

            return data_element;
        }


        protected override IEnumerator mach_transition_on()
        {
            // Draws the current story without animation before the menu comes in; with no news the
            // payload is -1, so only the scroller is reset.
            set_news_data(new NewsDisplayParams(get_selected_payload(), false));
            m_anim_system.PlayDecoration(news_screen_transition_on);
            if (m_has_news)
            {
                yield return m_horizontal_menu.TransitionOn();
            }
        }

        protected override IEnumerator mach_transition_off()
        {
            if (m_has_news)
            {
                yield return m_horizontal_menu.TransitionOff();
            }
            yield return m_anim_system.PlayTransition(news_screen_transition_off, false);

            // Images are freed after the transition off completes; story text remains, but every
            // news_image is null afterwards.
            cleanup_news_images();
        }

        /// <summary>
        /// Destroys both the texture and the sprite built in update_news and nulls the reference,
        /// so a second call skips that story.
        /// </summary>
        void cleanup_news_images()
        {
            for (int i = 0; i < m_news_stories.Count; i++)
            {
                if (m_news_stories[i].news_image != null)
                {
                    GameObject.Destroy(m_news_stories[i].news_image.texture);
                    GameObject.Destroy(m_news_stories[i].news_image);
                    m_news_stories[i].news_image = null;
                }
            }
        }
        private void update_news()
        {
            List<NewsItem> news_items = NewsfeedManager.Instance.Items();
            // Frees the images of any earlier build before the lists are cleared and those
            // references are lost.
            cleanup_news_images();
            m_news_menu_data_list.Clear();
            m_news_stories.Clear();

            //HOLD THE DATA IN A NEWS CONTAINER
            for (int i = 0; i < news_items.Count; ++i)
            {
                // The 2x2 size is only a starting value; LoadImage replaces the size and contents
                // with the decoded image bytes.
                Texture2D img = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                img.LoadImage(news_items[i].ImageData);
                // The sprite covers the whole texture with a centered pivot.
                Sprite cur_sprite = Sprite.Create(img, new Rect(0.0f, 0.0f, img.width, img.height), new Vector2(0.5f, 0.5f));

                NEWS_STORY cur_news = new NEWS_STORY();
                cur_news.news_image = cur_sprite;
                cur_news.news_title = news_items[i].Title;
                // Panel info line: both parts give "by A  |  S", attribution alone gives "by A",
                // source alone gives S, and with neither news_info stays null.
                bool has_attribution = news_items[i].TextAttribution.Length > 0;
                bool has_source = news_items[i].TextSource.Length > 0;
                if (has_attribution && has_source)
                {
                    cur_news.news_info = "by " + news_items[i].TextAttribution + "  |  " + news_items[i].TextSource;
                }
                else if (has_attribution)
                {
                    cur_news.news_info = "by " + news_items[i].TextAttribution;
                }
                else if (has_source)
                {
                    cur_news.news_info = news_items[i].TextSource;
                }
                cur_news.news_body = news_items[i].Text;
                m_news_stories.Add(cur_news);

                // The menu subtitle shows only one part, preferring attribution over source, and
                // is empty when neither exists.
                string news_info_for_menu = "";
                if (has_attribution)
                {
                    news_info_for_menu = "by " + news_items[i].TextAttribution;
                }
                else if (has_source)
                {
                    news_info_for_menu = news_items[i].TextSource;
                }
                m_news_menu_data_list.Add(make_data_element(
                    news_items[i].Title,
                    news_info_for_menu,
                    cur_sprite,
                    i));
            }
            // Shows the first story; with an empty feed index 0 is out of range, so only the
            // scroller resets.
            set_news_data(new NewsDisplayParams(0, false));
            //ADD BUTTONS
            for (int i = 0; i < m_news_menu_data_list.Count; i++)
            {
                // One copy of the template per menu element, added before the menu is initialized.
                GameObject button_instance = GameObject.Instantiate(m_button_to_dupe);
                m_horizontal_menu.AddButton(button_instance);
            }
            //NEWS ITEMS INITIALIZED
            if (news_items.Count > 0)
            {
                // The menu is initialized only for a non-empty feed, starting on the first story.
                var start_button_id = m_news_menu_data_list[0].GetId();
                m_horizontal_menu.Initialize(m_news_menu_data_list, start_button_id, m_anim_system);
                m_has_news = true;
            }
            else
            {
                m_has_news = false;
            }
            // The scroller is initialized whether or not there is news.
            m_news_scroller.Initialize(m_anim_system);
        }
        #endregion //#region News specific functions

        /// <summary>
        /// Registers the messages the handler sends, builds the news, then creates the transition
        /// animators that the transition coroutines play.
        /// </summary>
        protected override void mach_init()
        {
            m_has_news = false;

            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction<NewsDisplayParams>("SetNewsData", set_news_data);
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedPayload", get_selected_payload);
            m_msg_handler_registry.RegisterAction("ScrollNewsDown", scroll_news_down);
            m_msg_handler_registry.RegisterAction("ScrollNewsUp", scroll_news_up);
            m_msg_handler_registry.RegisterImmediateAction<int>("SetSelectedNews", select_news_item);
            update_news(); //Creates the menu and populates the data
            news_screen_transition_on = new DORNEMEXAnimator(m_screen_animator, "MachNews_TransitionOn");
            news_screen_transition_off = new DORNEMEXAnimator(m_screen_animator, "MachNews_TransitionOff");
        }
    }
    #region Internal handlers

    /// <summary>
    /// Exit value for the news screen; STATE holds only NONE.
    /// </summary>
    public class Common_NewsReturn : MachUI.HandlerReturn
    {
        public enum STATE
        {
            NONE = 0, //!< No error
        };

        public STATE next_state;

        public Common_NewsReturn(MachUI.HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }

    public class Common_NewsHandler : MachUI.AMachScreenHandler<Common_NewsReturn>
    {
        /// <summary>
        /// -1 means no forced highlight; any index of 0 or more is selected when the handler
        /// transitions on.
        /// </summary>
        private int m_force_highlight_idx = -1;

        protected override IEnumerator mach_transition_on()
        {
            if (m_force_highlight_idx >= 0)
            {
                // The forced story is selected before the base transition runs.
                m_screen.DoImmediateAction("SetSelectedNews", m_force_highlight_idx);
            }
            yield return base.mach_transition_on();
        }
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
          
            Input.IPlayerControls pc = InputSys.Global().GetPlayerControls(0);

            // An empty feed sets HA_UNPRESENT and skips the input loop entirely.
            if (NewsfeedManager.Instance.Items().Count == 0)
            {
                SetReturnValue(new Common_NewsReturn(MachUI.HandlerAction.HA_UNPRESENT));
                should_exit = true;
            }
            while (!should_exit)
            {
                bool did_yield = false;
                // Scroll input is read with ButtonDown, with down taking precedence over up, and
                // the scroll action is yielded before the navigation checks of the same pass.
                if (pc.ButtonDown(Input.GameDigitalControlType.UI_SCROLL_DOWN))
                {
                    yield return update_yield(m_screen.DoAction("ScrollNewsDown"), ref did_yield);
                }
                else if (pc.ButtonDown(Input.GameDigitalControlType.UI_SCROLL_UP))
                {
                    yield return update_yield(m_screen.DoAction("ScrollNewsUp"), ref did_yield);
                }
                // Cancel wins over left and right in the same pass and returns HA_BACK.
                if (m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new Common_NewsReturn(MachUI.HandlerAction.HA_BACK));
                    should_exit = true;
                }
                else if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                    // The screen only moves the menu, so the panel is redrawn here from the new
                    // selection with animation.
                    display_news();
                }
                else if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                    display_news();
                }
                // did_yield is passed by reference to update_yield; while it is still false the
                // loop yields null, so each pass waits at least one frame.
                if (!did_yield)
                {
                    yield return null;
                }
            }
        }

        public override Common_NewsReturn GetExitValue()
        {
            return new Common_NewsReturn(MachUI.HandlerAction.HA_EXIT);
        }

        public Common_NewsHandler(
            int highlight_news_idx
            )
            : base(typeof(Common_News).ToString(), MachUI.HandlerAction.HA_PRESENT)
        {
            m_force_highlight_idx = highlight_news_idx;
        }

        #region News specific functions
        void display_news()
        {
            // The payload is the story index, which is sent straight back as SetNewsData with
            // animation.
            int selected_payload = m_screen.GetValue<int>("GetSelectedPayload");
            m_screen.DoImmediateAction("SetNewsData", new NewsDisplayParams(selected_payload, true));
        }
        #endregion //#region News specific functions
    }

    #endregion //#region Internal handlers

}
