/*
 * Drives a league picker screen. A host sends a list of ButtonInfo entries through the SetButtons
 * message, and create_buttons turns each entry into a menu data element whose payload is its list
 * index, makes one button copy per entry and initializes the horizontal menu. Every later
 * selection change goes through fill_in_screen, which maps the selected index back into
 * m_button_data_list to update the header image, series name, tracks-won text and fill bar, and
 * then refreshes the store and accept prompts and the lock animation. The registered requests all
 * index m_button_data_list or the menu, so SetButtons must arrive before any of them is used.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_LeagueSelection
{
    /// <summary>
    /// Serialized pairing of a league asset with the header sprite shown while that league is
    /// selected; fill_in_screen searches an array of these by league.
    /// </summary>
    [System.Serializable]
    internal class LeagueHeaderPair
    {
        [SerializeField]
        private LeagueIdAsset m_league;
        [SerializeField]
        private Sprite m_headerSprite;

        public LeagueId GetLeague()
        {
            return m_league.id;
        }

        public Sprite GetSprite()
        {
            return m_headerSprite;
        }
    }

    public class Common_LeagueSelection : MachUI.AMachScreen
    {
        [SerializeField]
        private ElementControllers.MachElementControllers.MachLeagueHorizontalListController m_main_menu;
        [SerializeField]
        private LeagueHeaderPair[] m_headers;
        [SerializeField]
        private TextMeshProCrossFade m_current_series_name;
        [SerializeField]
        private TextMeshProCrossFade m_tracks_won_string;
        [SerializeField]
        private Elements.MachElements.FillBar m_tracks_won_fillbar;

        /// <summary>
        /// Template copied once per entry in create_buttons; the copies are handed to the menu
        /// before it is initialized.
        /// </summary>
        [SerializeField] private GameObject m_button_to_dupe;

        [SerializeField] private SpriteCrossFade m_series_header;
        [SerializeField] private Animator m_old_track_image_anim;
        [SerializeField] private Animator m_new_track_image_anim;

        /// <summary>
        /// The list passed to SetButtons, kept as given; each menu button's payload is its index
        /// into this list.
        /// </summary>
        private List<ButtonInfo> m_button_data_list;

        #region Button Prompts
        [SerializeField]
        private Elements.ButtonPrompt m_store_button;
        [SerializeField]
        private Elements.ButtonPrompt m_accept_button;
        [SerializeField]
        private Animator m_lock_anim;
        /// <summary>
        /// Records whether the lock is currently shown, so ShowLock or HideLock plays only when the
        /// locked state changes; it starts false, so the first locked selection plays ShowLock.
        /// </summary>
        private bool lock_is_visible = false;
        #endregion

        #region Screen Logic and Interface

        /// <summary>
        /// Hash of the zoom state, computed once per instance and reused for both track image
        /// animators.
        /// </summary>
        int zoom_track_anim = Animator.StringToHash("TrackImagePresenter_Zoom");

        private void select_right()
        {
            m_main_menu.SelectRight();
            // Redraws the panel with animation after the move; select_left does the same after
            // moving left.
            fill_in_screen(true);
        }

        private void select_left()
        {
            m_main_menu.SelectLeft();
            fill_in_screen(true);
        }

        private int get_selected_payload()
        {
            return m_main_menu.GetSelectedPayload<int>();
        }

        /// <summary>
        /// Two-step lookup: the menu payload is an index, and the LeagueId is read from that entry,
        /// so payload 2 returns m_button_data_list[2].payload.
        /// </summary>
        private LeagueId get_return_value_payload()
        {
            return m_button_data_list[get_selected_payload()].payload;
        }

        #endregion //#region Screen Logic and Interface

        #region button making
        /// <summary>
        /// Shorthand overload that makes the element enabled, selectable and visible.
        /// </summary>
        private Elements.MachElements.MachLeagueDataElement make_data_element(string label, Sprite logo, bool contract, bool subtitle, bool locked, int payload)
        {
            return make_data_element(label, logo, contract, subtitle, locked, payload, true, true, true);
        }

        private Elements.MachElements.MachLeagueDataElement make_data_element(string label, Sprite logo, bool is_contract, bool has_subtitle, bool locked, int payload, bool is_enabled, bool is_selectable, bool is_visible)
        {
            var data_element = new Elements.MachElements.MachLeagueDataElement(label, logo, is_contract, has_subtitle, locked, is_enabled, is_selectable, is_visible);
            data_element.SetPayload(payload);

            return data_element;
        }

        private void fill_in_screen(bool animate_new_event)
        {
            int display_payload = get_selected_payload();
            LeagueId selected_league = get_return_value_payload();
            // The first pair whose league matches is used; with no match the header image and the
            // zoom animations are left as they were.
            LeagueHeaderPair sprite_pairing = System.Array.Find<LeagueHeaderPair>(m_headers, h => h.GetLeague() == selected_league);

            if (sprite_pairing != null)
            {
                Sprite new_sprite = sprite_pairing.GetSprite();

                // The zoom animations restart only when the cross-fade reports a new image. The
                // outgoing animator jumps to the incoming one's current normalized time, so the
                // old picture keeps its zoom progress, while the new one starts from 0; for
                // example, with the incoming animator at 0.4 the old one is set to 0.4 and the new
                // one to 0.
                if (m_series_header.SetNewImage(new_sprite, animate_new_event))
                {
                    m_old_track_image_anim.Play(zoom_track_anim, 0, m_new_track_image_anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    m_new_track_image_anim.Play(zoom_track_anim, 0, 0.0f);
                }
            }
            m_current_series_name.SetNewText        (this.m_button_data_list[display_payload].label, animate_new_event);
            // With 3 of 10 tracks won this reads "3 / 10 TRACKS WON".
            m_tracks_won_string.SetNewText          (this.m_button_data_list[display_payload].total_tracks_won + " / " + this.m_button_data_list[display_payload].total_tracks + " TRACKS WON", animate_new_event);
            m_tracks_won_fillbar.SetFillBar         (this.m_button_data_list[display_payload].total_tracks_won, this.m_button_data_list[display_payload].total_tracks, animate_new_event);

            // Prompts depend on the selected league, so they are refreshed after every panel
            // update.
            update_button_prompts();
        }
        #endregion //#region button making

        /// <summary>
        /// Registers the message names a handler uses; the requests read m_button_data_list, so
        /// SetButtons has to be sent before them.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterAction("OnInteract", m_main_menu.Interact);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedPayload", get_selected_payload);
            m_msg_handler_registry.RegisterRequest<LeagueId>("GetReturnValuePayload", get_return_value_payload);
            m_msg_handler_registry.RegisterRequest<bool>("GetSelectedLeagueIsLocked", GetSelectedLeagueIsLocked);
            m_msg_handler_registry.RegisterImmediateAction<List<ButtonInfo>>("SetButtons", create_buttons);
        }

        private void create_buttons(List<ButtonInfo> list_of_buttons)
        {
            m_button_data_list = list_of_buttons;

            List<Elements.MachElements.MachLeagueDataElement> at_data_list = new List<Elements.MachElements.MachLeagueDataElement>();
            string start_button_id = null;

            for (int i = 0; i < list_of_buttons.Count; i++)
            {
                // locked is the inverse of is_unlocked, is_enabled is passed as both the enabled
                // and the selectable flag, every element is visible, and the payload is the index
                // i.
                at_data_list.Add(make_data_element(list_of_buttons[i].label, list_of_buttons[i].logo, list_of_buttons[i].is_contract, list_of_buttons[i].has_subtitle, !list_of_buttons[i].is_unlocked, i, list_of_buttons[i].is_enabled, list_of_buttons[i].is_enabled, true));
                // If several entries set is_start, the last one wins.
                if (list_of_buttons[i].is_start)
                {
                    start_button_id = at_data_list[i].GetId();
                }
                GameObject gameObject = GameObject.Instantiate(m_button_to_dupe);
                m_main_menu.AddButton(gameObject);
            }

            // Without a start entry the first element is used, so the list must hold at least one
            // entry.
            if (start_button_id == null)
            {
                start_button_id = at_data_list[0].GetId();
            }

            // Initialize runs only after every button copy has been added.
            m_main_menu.Initialize(at_data_list, start_button_id, m_anim_system);

            // Draws the opening state without animation.
            fill_in_screen(false);
        }

        private void update_button_prompts()
        {
            bool is_locked = GetSelectedLeagueIsLocked();
            // The store prompt needs both a locked league and a platform marketplace, and accept
            // shows only for unlocked leagues, so a locked league on a platform without a
            // marketplace shows neither.
            bool show_store = is_locked && CommonPlatformUtils.PlatformHasMarketplace();
            m_store_button.gameObject.SetActive(show_store);
            m_accept_button.gameObject.SetActive(!is_locked);

            if (lock_is_visible != is_locked)
            {
                DORNEMEXAnimator locked_anim = new DORNEMEXAnimator(m_lock_anim, is_locked ? "ShowLock" : "HideLock");
                m_anim_system.PlayDecoration(locked_anim);
                lock_is_visible = is_locked;
            }
        }

        private bool GetSelectedLeagueIsLocked()
        {
            // Returns the selected element's third boolean, which this screen treats as its locked
            // state.
            return m_main_menu.GetDataElement(m_main_menu.GetCurrentSelectedID()).GetBool3();
        }
    }
    #region Return Value
    /// <summary>
    /// Exit value for the league screen; selection stays LeagueId.Invalid and goto_store stays
    /// false unless they are set.
    /// </summary>
    public class Common_LeagueSelectionReturn : MachUI.HandlerReturn
    {
        public LeagueId selection = LeagueId.Invalid;
        public bool goto_store = false;

        public Common_LeagueSelectionReturn(MachUI.HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }
    #endregion Return Value
}
