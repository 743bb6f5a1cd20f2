/*
 * Hosts a set of sub-screens behind a row of tabs. Each sub-screen handler gets a slider object
 * cloned from a template, a NestedCoroutineIterator that wraps its Update, and a tab whose integer
 * payload is the handler's position, so index i links the handler, update function, slider and
 * tab. Setup order is Initialize, then LoadSubScreens, then CreateTabs, then
 * ActivateCurrentSubScreen. After that, UpdateSubScreen drives only the selected handler each
 * frame. Changing tabs slides the old screen off, moves the selection, slides the new screen on,
 * and collects the new screen's button prompts. UpdateButtonBar then copies those prompts onto the
 * tab bar's own prompt slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.AudioSystem;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class TabHorizontalMenuController : MachHorizontalListController<MachBasicMenuDataElement, TabButton>
    {
        private List<MachBasicMenuDataElement> m_tab_menu_data = new List<MachBasicMenuDataElement>();
        private List<TabButton> m_tab_menu_visuals = new List<TabButton>();

        private DORNEMEXAnimationSystem m_anim_system = null;

        [SerializeField] private TabButton m_tab_prefab = null;
        [SerializeField] private Transform m_tab_attach_point = null;
        [SerializeField] private Transform m_sub_screen_attach_point = null;
        [SerializeField] private GameObject m_sub_screen_mover_to_dupe = null;

        [SerializeField] private Animator m_tab_animator = null;

        [SerializeField] private ButtonPrompt [] m_tab_screen_button_prompts = null;

        private List<Screens.SubScreenSlider> sub_screen_sliders = new List<Screens.SubScreenSlider>();

        private List<IMachScreenHandler> m_sub_screen_handlers = new List<IMachScreenHandler>();

        private List<Utility.Coroutines.NestedCoroutineIterator> m_sub_screen_update_funcs = new List<Utility.Coroutines.NestedCoroutineIterator>();

        private List<ButtonPrompt> m_sub_screen_button_prompts = new List<ButtonPrompt>();

        private ButtonPromptController m_current_button_bar = null;

        public void Initialize(DORNEMEXAnimationSystem anim_sys)
        {
            m_anim_system = anim_sys;
        }

        /// <summary>
        /// The payload is the tab's position. Every GetSelectedPayload&lt;int&gt;() call in this
        /// class uses it to index the handler, slider and update-function lists.
        /// </summary>
        private MachBasicMenuDataElement make_data_element(int button_idx, string id, string label)
        {
            MachBasicMenuDataElement datum = new MachBasicMenuDataElement(id, label, true, true, true);
            datum.SetPayload(button_idx);
            
            return datum;
        }

        /// <summary>
        /// Puts the selected tab's slider on screen and every other slider off screen. The prompt
        /// list must be rebuilt before UpdateButtonBar runs, because UpdateButtonBar copies from
        /// it.
        /// </summary>
        public void ActivateCurrentSubScreen()
        {
            int idx = GetSelectedPayload<int>();

            // THIS SCREEN!
            for(int i = 0; i < sub_screen_sliders.Count; ++i)
            {
                if(i == idx)
                {
                    sub_screen_sliders[i].MoveOnScreen();
                }
                else
                {
                    sub_screen_sliders[i].MoveOffScreen();
                }
            }

            update_sub_screen_button_bar();
            UpdateButtonBar();
        }

        /// <summary>
        /// Slide-off must run before the selection changes and slide-on after it, because both read
        /// the current selection. The selection moves silently because TabRight and TabLeft play
        /// the page sound themselves.
        /// </summary>
        private void animate_page_right()
        {
            slide_off_current_screen(false);
            SelectRightSilently();
            slide_on_current_screen(true);
        }

        private void animate_page_left()
        {
            slide_off_current_screen(true);
            SelectLeftSilently();
            slide_on_current_screen(false);
        }

        private void change_page(bool right)
        {
            if(right)
            {
                animate_page_right();
            }
            else
            {
                animate_page_left();
            }
        }

        /// <summary>
        /// The handler, its update wrapper and its slider are appended together so the same index
        /// refers to all three. The coroutine then waits while MachUIWindowManager loads the screen
        /// into the slider's object.
        /// </summary>
        private IEnumerator add_new_sub_screen_handler(IMachScreenHandler new_screen_handler)
        {
            m_sub_screen_handlers.Add(new_screen_handler);
            Utility.Coroutines.NestedCoroutineIterator update_func = new Utility.Coroutines.NestedCoroutineIterator(new_screen_handler.Update());
            m_sub_screen_update_funcs.Add(update_func);
            Screens.SubScreenSlider slider = CreateSubScreenSlider(); 

            yield return MachUIWindowManager.LoadSubScreen(new_screen_handler, slider.gameObject);
        }

        /// <summary>
        /// Tab selection is saved and restored through UIScreenHistory's tab selection storage.
        /// </summary>
        protected override string screen_history_get_selection()
        {
            return UIScreenHistory.Instance.SelectionStorageTabGetSelected();
        }

        protected override void screen_history_set_selection(string selection)
        {
            UIScreenHistory.Instance.SelectionStorageTabSetSelected(selection);
        }

        /// <summary>
        /// Fades the tab root out first and unloads each handler's sub-screen only when the fade
        /// has finished.
        /// </summary>
        public IEnumerator UnloadScreens()
        {
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_tab_animator, "TabRootFader_FadeOut");
            yield return m_anim_system.PlayTransition(anim);
            for(int i = 0; i < m_sub_screen_handlers.Count; ++i)
            {
                MachUIWindowManager.UnloadSubScreen(m_sub_screen_handlers[i]);
            }
        }

        // Shall we auto-skip the next prompt so we don't come back to this pleasant page?
        // NOTE: This will have to be expanded conceptually, because other screens can make changes that don't "pass through" this class.
        public bool ChangesWereMade()
        {
            // Stops at the first handler that reports changes. It returns false when there are no
            // handlers.
            for(int i = 0; i < m_sub_screen_handlers.Count; ++i)
            {
                if(m_sub_screen_handlers[i].ChangesWereMade())
                {
                    return true;
                }
            }
            return false;
        }

        public bool SubscreenPopupIsUp()
        {
            // MACH UI specific version of IsMenuUp()
            for(int i = 0; i < m_sub_screen_handlers.Count; ++i)
            {
                if(m_sub_screen_handlers[i].SubscreenPopupIsUp())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handlers are saved one after another, each waiting for the previous one. Each is told
        /// not to write to storage itself, and a single MemCardSystem.Save runs at the end only
        /// when save is true.
        /// </summary>
        public IEnumerator SaveChanges(bool save)
        {
            for(int i = 0; i < m_sub_screen_handlers.Count; ++i)
            {
                yield return m_sub_screen_handlers[i].SaveChanges(false); // let us avoid multiple copies of the save game data, friend, shall we?
            }
            if(save)
            {
                yield return MemCardSystem.Save();
            }
        }

        /// <summary>
        /// Same order as SaveChanges: each handler cancels without saving, then there is at most
        /// one MemCardSystem.Save.
        /// </summary>
        public IEnumerator CancelChanges(bool save)
        {
            for(int i = 0; i < m_sub_screen_handlers.Count; ++i)
            {
                yield return m_sub_screen_handlers[i].CancelChanges(false);
            }
            if(save)
            {
                yield return MemCardSystem.Save();
            }
        }

        /// <summary>
        /// Only the selected sub-screen gets input and has its update iterator advanced, so the
        /// other screens' iterators stay paused where they were.
        /// </summary>
        public void UpdateSubScreen(MachUIInputState input_state)
        {
            int idx = GetSelectedPayload<int>();
            m_sub_screen_handlers[idx].NotifyInput(input_state);
            m_sub_screen_update_funcs[idx].Update();
        }

        /// <summary>
        /// Wrapping needs more than two selectable tabs. For example, three selectable tabs out of
        /// five gives true, and two gives false.
        /// </summary>
        private bool has_enough_tabs_to_wrap()
        {
            int num_selectable = 0;
            for(int i = 0; i < m_tab_menu_data.Count; ++i)
            {
                if(m_tab_menu_data[i].IsSelectable())
                {
                    ++num_selectable;
                }
            }
            return num_selectable > 2;
        }

        public void TabRight()
        {
            // Without wrapping, moving right is allowed only while the selected payload is below
            // the base class's high selectable edge. At the edge the Bonk sound plays and nothing
            // changes.
            if(has_enough_tabs_to_wrap() || GetSelectedPayload<int>() < m_high_selectable_edge_idx) // Everything else will need to be at least 3 selectable tabs.
            {
                DORNEMEXAudio.PlayUISound(UISound.PageFlipRight);
                change_page(true);
            }
            else
            {
                DORNEMEXAudio.PlayUISound(UISound.Bonk);
            }
        }

        public void TabLeft()
        {
            // The left-hand version: without wrapping, the selected payload must be above the low
            // selectable edge.
            if(has_enough_tabs_to_wrap() || GetSelectedPayload<int>() > m_low_selectable_edge_idx) // Everything else will need to be at least 3 selectable tabs.
            {
                DORNEMEXAudio.PlayUISound(UISound.PageFlipLeft);
                change_page(false);
            }
            else
            {
                DORNEMEXAudio.PlayUISound(UISound.Bonk);
            }
        }

        /// <summary>
        /// Passes interaction to the selected sub-screen's handler and waits for it.
        /// </summary>
        public IEnumerator OnInteract()
        {
            int idx = GetSelectedPayload<int>();
            yield return m_sub_screen_handlers[idx].OnInteract();
        }

        public void SelectSubScreenById(string screen_id)
        {
            int old_idx = GetSelectedPayload<int>();
            // Finds the target by comparing screen IDs across the handlers. If it is already
            // selected, nothing slides or notifies.
            int new_idx = m_sub_screen_handlers.FindIndex(h => h.GetScreenId() == screen_id);
            if(old_idx == new_idx)
            {
                return;
            }
            // Moving to a higher index slides the old screen off with right=false and the new one
            // on with right=true, the same flags animate_page_right uses.
            bool should_move_right = (old_idx < new_idx);
            slide_off_current_screen( !should_move_right );
            SetSelectedById(screen_id);
            slide_on_current_screen( (old_idx < new_idx) );
        }

        public void UpdateButtonBar()
        {
            // Copies prompts by position. Each tab slot takes the active state, button and text of
            // the sub-screen prompt at the same index, and toggles the hidden text/image state
            // only when the two differ. Slots past the sub-screen's count are hidden. For example,
            // four slots and two prompts leaves slots 2 and 3 inactive, and any prompts beyond the
            // slot count are not shown.
            for(int i = 0; i < m_tab_screen_button_prompts.Length; ++i)
            {
                if(i < m_sub_screen_button_prompts.Count)
                {
                    m_tab_screen_button_prompts[i].gameObject.SetActive(m_sub_screen_button_prompts[i].gameObject.activeSelf);

                    m_tab_screen_button_prompts[i].buttonPromptButton = m_sub_screen_button_prompts[i].buttonPromptButton;
                    m_tab_screen_button_prompts[i].buttonPromptText = m_sub_screen_button_prompts[i].buttonPromptText;
                    
                    if(m_tab_screen_button_prompts[i].HasHiddenTextOrImage() != m_sub_screen_button_prompts[i].HasHiddenTextOrImage())
                    {
                        m_tab_screen_button_prompts[i].ShowImageAndText( !m_sub_screen_button_prompts[i].HasHiddenTextOrImage() );
                    }
                    
                    m_tab_screen_button_prompts[i].UpdateData();

                    // Its data will now reflect changes to the LKG view.
                    
                }
                else
                {
                    m_tab_screen_button_prompts[i].gameObject.SetActive(false);
                }
            }
        }

        public bool CurrentScreenCanQuit()
        {
            int idx = GetSelectedPayload<int>();
            return m_sub_screen_handlers[idx].TabShouldAllowQuit();
        }

        /// <summary>
        /// True as soon as any handler reports it is busy; false when there are no handlers.
        /// </summary>
        public bool ScreensAreBusy()
        {
            for (int i = 0; i < m_sub_screen_handlers.Count; i++)
            {
                if(m_sub_screen_handlers[i].ScreenIsBusy())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// After SetParent, local position and scale are reset so each tab starts at the attach
        /// point at unit scale.
        /// </summary>
        private TabButton instantiate_button()
        {
            TabButton new_entry = GameObject.Instantiate(m_tab_prefab);
            new_entry.transform.SetParent(m_tab_attach_point);
            new_entry.transform.localPosition = Vector3.zero;
            new_entry.transform.localScale = Vector3.one;
            return new_entry;
        }

        /// <summary>
        /// While screens load, selection storage is told to ignore input. Afterwards the previous
        /// setting is restored rather than simply turned off, so an earlier true value is kept.
        /// Handlers load one at a time, in list order.
        /// </summary>
        public IEnumerator LoadSubScreens(List<IMachScreenHandler> screen_handlers)
        {
            bool was_ignoring = UIScreenHistory.Instance.GetSelectionStorageIgnoreInput();
            UIScreenHistory.Instance.SelectionStorageIgnoreInput(true);
            for (int i = 0; i < screen_handlers.Count; i++)
            {
                yield return add_new_sub_screen_handler(screen_handlers[i]);
            }

            UIScreenHistory.Instance.SelectionStorageIgnoreInput(was_ignoring);
        }

        /// <summary>
        /// Needs LoadSubScreens to have run first. There must be at least one handler, because the
        /// first tab's ID is read by index 0 and becomes the initial selection.
        /// </summary>
        public void CreateTabs()
        {
            for(int i = 0; i < m_sub_screen_handlers.Count; ++i)
            {
                m_tab_menu_data.Add( make_data_element(i, m_sub_screen_handlers[i].GetScreenId(), m_sub_screen_handlers[i].GetTabName()) );
                m_tab_menu_visuals.Add( instantiate_button() );
            }

            string initial_id = m_tab_menu_data[0].GetId();
            for (int i = 0; i < m_tab_menu_visuals.Count; ++i)
            {
                m_tab_menu_visuals[i].InitVisuals(m_anim_system);
            }

            init_list_controller(m_tab_menu_data, m_tab_menu_visuals, initial_id, m_anim_system);
        }

        /// <summary>
        /// SetParent with false keeps the clone's local layout under the attach point. The template
        /// must carry a SubScreenSlider component. The slider is appended to sub_screen_sliders, so
        /// its index is the count at the time it was created.
        /// </summary>
        public Screens.SubScreenSlider CreateSubScreenSlider()
        {
            GameObject new_mover = GameObject.Instantiate(m_sub_screen_mover_to_dupe);
            new_mover.transform.SetParent(m_sub_screen_attach_point, false);
            Screens.SubScreenSlider new_slider = new_mover.GetComponent<Screens.SubScreenSlider>();
            new_slider.Init(m_anim_system);
            sub_screen_sliders.Add(new_slider);
            return new_slider;
        }

        /// <summary>
        /// Tells the outgoing handler it is deactivated before starting its slide-off animation.
        /// </summary>
        private void slide_off_current_screen(bool right)
        {
            int old_idx = GetSelectedPayload<int>();
            m_sub_screen_handlers[old_idx].ChildScreenDeactivated();
            sub_screen_sliders[old_idx].AnimOff(right);
        }

        /// <summary>
        /// Tells the incoming handler it is activated, starts its slide-on, and then collects its
        /// prompts. UpdateButtonBar is not called here.
        /// </summary>
        private void slide_on_current_screen(bool right)
        {
            int new_idx = GetSelectedPayload<int>();
            m_sub_screen_handlers[new_idx].ChildScreenActivated();
            sub_screen_sliders[new_idx].AnimOn(right);

            update_sub_screen_button_bar();
        }

        /// <summary>
        /// Uses the first ButtonPromptController found under the selected slider. It collects
        /// ButtonPrompt components from the controller's attach point children in child order and
        /// skips children without one. With no controller the list stays empty, so UpdateButtonBar
        /// hides every tab slot.
        /// </summary>
        private void update_sub_screen_button_bar()
        {
            int idx = GetSelectedPayload<int>();
            m_current_button_bar = sub_screen_sliders[idx].GetComponentInChildren<ButtonPromptController>();
            m_sub_screen_button_prompts.Clear();
            if(m_current_button_bar != null)
            {
                for(int i = 0; i < m_current_button_bar.AttachPoint.transform.childCount; ++i)
                {
                    ButtonPrompt js = m_current_button_bar.AttachPoint.transform.GetChild(i).GetComponent<ButtonPrompt>();
                    if(js != null)
                    {
                        m_sub_screen_button_prompts.Add(js);
                    }
                }
            }
        }
    }
}
