/*
 * Runs the career season-home screen. At init it looks up the career status bar from the parent
 * tab root, builds the home menu buttons, and registers named message handlers so other code can
 * push data and commands in. Handlers registered as immediate actions change the UI at once, while
 * the others are coroutines played through the animation system. A BigDisplayParams packet fills
 * the large "up next" display (track, progress, incentive, managers, car parts and performance) in
 * one pass. Two flags record whether that display and the pop-out menu are shown, so each
 * transition only animates what is actually up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Input;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.Game;

using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.Screens.Career_Event
{
    /// <summary>
    /// Screen built on AMachScreen, overriding its mach_init and its transition-on and
    /// transition-off coroutines.
    /// </summary>
    public class Career_Event : MachUI.AMachScreen
    {
        // Ring Display
        [SerializeField] private DORNEMEX.UI.Elements.MachElements.TrackInfoDisplay m_track_info;
        /// <summary>
        /// Holds the upcoming track name; its color switches between showcase and normal styles in
        /// set_showcase_displays.
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_progress_track_name;

        [SerializeField] private TextMeshProUGUI m_season_title_text;

        // 2nd section
        [SerializeField] private TextMeshProUGUI m_races_completed_text;
        /// <summary>
        /// Filled with the zero-based index of the current race against the season's total race
        /// count.
        /// </summary>
        [SerializeField] private DORNEMEX.UI.Elements.MachElements.FillBar m_races_completed_fill_bar;
        [SerializeField] private TextMeshProUGUI m_place_text;
        /// <summary>
        /// Shown only when the packet asks for an incentive and actually carries one.
        /// </summary>
        [SerializeField] private DORNEMEX.UI.Elements.OrderedImageDisplay m_incentive_display;
        [SerializeField] private TextMeshProUGUI m_incentive_payout;

        // 3rd section
        [SerializeField] private DORNEMEX.UI.Screens.CareerCompany_Managers.SeriesManagerInfo m_business_mgr;
        [SerializeField] private DORNEMEX.UI.Screens.CareerCompany_Managers.SeriesManagerInfo m_facility_mgr;
        /// <summary>
        /// Tinted by the hireable manager's type and hidden when no manager can be hired.
        /// </summary>
        [SerializeField] private Image m_hireable_mgr_box;

        // Car Part Conditions
        [SerializeField] private DORNEMEX.UI.Elements.MachElements.CarPerformanceFillRing m_performance_ring;
        /// <summary>
        /// Container for the part wear slots, hidden whenever the part list passed in is null.
        /// </summary>
        [SerializeField] private GameObject m_car_condtion_display;
        /// <summary>
        /// Slots are filled in list order, one per part, so a part list must not hold more entries
        /// than this array.
        /// </summary>
        [SerializeField] private DORNEMEX.UI.Elements.MachElements.WearDisplay[] m_car_part_condition_displays;

        // Season Home items
        [SerializeField] private SeasonHomeVerticalMenuController m_season_home_controller;
        /// <summary>
        /// Prefab for the rows after the first menu entry; the first entry uses m_button_prefab.
        /// </summary>
        [SerializeField] private DORNEMEX.UI.Elements.MachElements.SeasonHomeMenuButton m_button_prefab_small;
        [SerializeField] private DORNEMEX.UI.Elements.MachElements.SeasonHomeMenuButton m_button_prefab;
        /// <summary>
        /// Parent for the instantiated menu buttons; the positions set in init_home_menu are
        /// relative to it.
        /// </summary>
        [SerializeField] private RectTransform m_attach_point;
        /// <summary>
        /// Each prompt is matched by its buttonPromptButton value when visibility is set.
        /// </summary>
        [SerializeField] private DORNEMEX.UI.Elements.ButtonPrompt[] m_button_prompts;

        // Showcase
        [SerializeField] GameObject[] m_showcase_visuals;
        [SerializeField] GameObject m_showcase_sponsor_display;
        [SerializeField] Image m_showcase_sponsor_logo;
        [SerializeField] Image m_up_next_background;
        [SerializeField] TextMeshProUGUI m_header_text;
        [SerializeField] GameObject m_showcase_shine;

        // Company
        [SerializeField] GameObject m_company_button_explanation;

        // generic animation
        [SerializeField] private Animator m_animator;

        /// <summary>
        /// Borrowed from the parent Career_TabRoot at init, so the money, fan and star handlers
        /// work on that shared bar.
        /// </summary>
        private DORNEMEX.UI.Elements.Mach_CareerStatusDisplay m_career_status;

        /// <summary>
        /// True while the big display is presented; it is set before the present animation runs and
        /// cleared before the unpresent animation runs.
        /// </summary>
        private bool m_display_is_up = false;
        /// <summary>
        /// True while the pop-out menu is shown; it is set after the menu transition finishes.
        /// </summary>
        private bool m_home_buttons_are_up = false;


        /// <summary>
        /// Passed to every DORNEMEXAnimator here so each state plays once.
        /// </summary>
        private const bool IS_NOT_LOOPING = false;

        /// <summary>
        /// Marks each block of a sequence as blocking, so the blocks run one after another.
        /// </summary>
        private const bool DOES_BLOCK = true;
        private const bool ALLOWS_SKIPPING = true;
        /// <summary>
        /// Passed to PlayTransition for both display animations.
        /// </summary>
        private const bool MUTES_ON_SKIP = true;

        private const float SHORT_DELAY = .05f;


        // animation name constants
        private const string PRESENT_DISPLAY = "PresentDisplay";
        /// <summary>
        /// Animator state names that these sequences play on m_animator.
        /// </summary>
        private const string UNPRESENT_DISPLAY = "UnpresentDisplay";
        private const string PRESENT_WINNER = "PresentWinner";
        private const string UNPRESENT_WINNER = "UnpresentWinner";

        /// <summary>
        /// Forwards to the menu controller; registered under "SelectDown".
        /// </summary>
        private void select_down()
        {
            m_season_home_controller.SelectDown();
        }

        /// <summary>
        /// Forwards to the menu controller; registered under "SelectUp".
        /// </summary>
        private void select_up()
        {
            m_season_home_controller.SelectUp();
        }
        /************************************************************************************************************************/
        protected override void mach_init()
        {
            // Runs before any handler is registered, so set_career_bar_display and the money and
            // fan updates already have a bar to write to.
            init_career_status_display();

            // The menu is built before registration, so handlers that reach the controller find it
            // set up.
            init_home_menu();

            // Every message name below maps to one handler; void handlers are registered as
            // immediate actions and IEnumerator handlers as regular actions.
            m_msg_handler_registry.RegisterImmediateAction<bool>("UpdateMenuPrimaryButton", update_home_menu_primary_button);
            m_msg_handler_registry.RegisterImmediateAction<CareerStatusDisplay>("SetCareerStatusDisplay", set_career_bar_display);
            m_msg_handler_registry.RegisterAction<long>("UpdateMoney", update_money_display);
            m_msg_handler_registry.RegisterAction<long>("UpdateFans", update_fans_display);
            m_msg_handler_registry.RegisterImmediateAction<ShowButtonPromptsParams>("ShowButtonPrompts", set_button_prompt_visibility);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetAcceptButtonText", set_accept_button_text);
            m_msg_handler_registry.RegisterAction<BigDisplayParams>("ShowMainDisplay", show_big_display);
            m_msg_handler_registry.RegisterImmediateAction<List<CarPartScreenDisplay>>("SetCarPartDisplay", fill_in_car_part_conditions);
            m_msg_handler_registry.RegisterImmediateAction<CarPerformanceDisplayPacket>("SetTotalPerformance", update_total_performance);
            m_msg_handler_registry.RegisterAction<bool>("ShowPopOutBar", show_button_pop_out_bar);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            // Request handler: the caller gets back the id of the menu entry currently selected.
            m_msg_handler_registry.RegisterRequest<string>("GetSelectedId", m_season_home_controller.GetCurrentSelectedID);

            m_msg_handler_registry.RegisterImmediateAction<bool>("SetShowcaseDisplays", set_showcase_displays);
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetShowcaseSponsor", set_showcase_sponsor);

            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowCompanyExplanation", show_company_explanation);
        }

        /// <summary>
        /// Switches every showcase-specific visual and color between showcase and normal styles
        /// based on the single flag.
        /// </summary>
        private void set_showcase_displays(bool is_showcase)
        {
            foreach (GameObject obj in m_showcase_visuals)
            {
                obj.SetActive(is_showcase);
            }

            // Each colored element picks a showcase style when the flag is set and a normal style
            // otherwise.
            m_progress_track_name.color = is_showcase ? MachStyleSupplier.careerShowcaseTextColor : MachStyleSupplier.titleColorSelected;

            m_up_next_background.color = is_showcase ? MachStyleSupplier.careerShowcaseColor : MachStyleSupplier.panelColor;
            m_header_text.color = is_showcase ? MachStyleSupplier.careerShowcaseTextColor : MachStyleSupplier.titleColor;
            // Gives "Up Next - Showcase" in showcase mode and plain "Up Next" otherwise.
            m_header_text.text = string.Format("Up Next{0}", is_showcase ? " - Showcase" : "");
            m_showcase_shine.SetActive(is_showcase);
        }

        private void set_showcase_sponsor(Sprite logo)
        {
            // A null logo hides the sponsor display; the sprite is still assigned, so it is
            // cleared.
            m_showcase_sponsor_display.SetActive(logo != null);
            m_showcase_sponsor_logo.sprite = logo;
        }

        /************************************************************************************************************************/
        protected override IEnumerator mach_transition_on()
        {
            // Puts the screen into a known hidden state with no animation: display unpresented,
            // menu off, winner unpresented. Both flags are cleared so later ShowMainDisplay and
            // ShowPopOutBar messages present the display and menu again.
            m_display_is_up = false;
            var unpresent_action = new DORNEMEXAnimator(m_animator, UNPRESENT_DISPLAY, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransitionInstantly(unpresent_action);

            m_home_buttons_are_up = false;
            yield return m_season_home_controller.TransitionOff();

            var unpresent_win = new DORNEMEXAnimator(m_animator, UNPRESENT_WINNER, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransitionInstantly(unpresent_win);
        }

        protected override IEnumerator mach_transition_off()
        {
            // Only parts that are currently up are animated away; a hidden display or menu is
            // skipped.
            if (m_display_is_up)
            {
                yield return animate_display_off();
            }

            if (m_home_buttons_are_up)
            {
                yield return m_season_home_controller.TransitionOff();
            }
        }

        private void show_company_explanation(bool show)
        {
            m_company_button_explanation.SetActive(show);
        }

        private void init_home_menu()
        {
            // Each entry uses the same string for its id and its title; "Start Next Event" is the
            // id that later code looks up and that starts out selected.
            List<DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement> elements = new List<DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement>();
            elements.Add(new DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement("Start Next Event", "Start Next Event"));
            elements.Add(new DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement("Hire Hot Seat Driver", "Hire Hot Seat Driver"));
            elements.Add(new DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement("Career Options", "Career Options"));
            elements.Add(new DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement("Manage Company", "Manage Company"));

            List<DORNEMEX.UI.Elements.MachElements.SeasonHomeMenuButton> buttons = new List<DORNEMEX.UI.Elements.MachElements.SeasonHomeMenuButton>();

            // Layout trace: entry 0 is big at (0,-40), then pos becomes -130; entry 1 is small at
            // (-110,-130), then -200; entry 2 sits at (-110,-200); entry 3 at (-110,-270).
            float pos = -40;
            for (int i = 0; i < elements.Count; ++i)
            {
                bool is_big_button = i == 0;
                DORNEMEX.UI.Elements.MachElements.SeasonHomeMenuButton button = GameObject.Instantiate(is_big_button ? m_button_prefab : m_button_prefab_small);
                // Passing false for worldPositionStays keeps the prefab's local transform, so the
                // localPosition set next is relative to m_attach_point.
                button.transform.SetParent(m_attach_point, false);
                button.transform.localPosition = new Vector3(is_big_button ? 0 : -110, pos, 0);
                pos -= is_big_button ? 90 : 70;
                // The instantiated object is already the button component, so GetComponent returns
                // that same component.
                buttons.Add(button.GetComponent<DORNEMEX.UI.Elements.MachElements.SeasonHomeMenuButton>());
            }

            // The last two arguments are the id to select first and the animation system used for
            // the menu's transitions.
            m_season_home_controller.Initialize(elements, buttons, "Start Next Event", m_anim_system);
        }

        private void update_home_menu_primary_button(bool is_showcase)
        {
            // Only the title changes and the id stays "Start Next Event", so lookups and the
            // selection keyed on that id keep working.
            var element = m_season_home_controller.GetDataElement("Start Next Event");
            if (element != null)
            {
                string title = is_showcase ? "Start Showcase" : "Start Next Event";
                m_season_home_controller.UpdateDataElement("Start Next Event", new DORNEMEX.UI.Elements.MachElements.BasicTitleImageDataElement("Start Next Event", title));
            }
        }
        /************************************************************************************************************************/
        private IEnumerator show_big_display(BigDisplayParams displayParams)
        {
            // show=false only animates when the display is up; if it is already hidden, nothing
            // happens.
            if (displayParams.show == false && m_display_is_up)
            {
                yield return animate_display_off();
            }

            if (displayParams.show == true)
            {
                // Every section is filled before any animation, so content is in place when the
                // display appears. If the display is already up, the data refreshes without
                // animating again.
                fill_in_progress_display(displayParams);
                fill_in_incentive_display(displayParams);
                fill_in_managers_display(displayParams);
                fill_in_car_part_conditions(displayParams.installedCarParts);
                update_total_performance(displayParams.performanceDisplayParams);
                fill_in_status_display(displayParams.raceCount, displayParams.totalRaceCount, displayParams.seasonCount, displayParams.currentWeekCount);

                if (!m_display_is_up)
                {
                    // The screen is shown before the present animation so the animation plays on a
                    // visible screen.
                    show_screen();

                    yield return animate_display_on();
                }
            }
        }

        private IEnumerator animate_display_off()
        {
            // The flag is cleared before the sequence plays, so the state already matches the
            // target while the animation runs.
            m_display_is_up = false;
            // we'll unpresent it here

            var seq = new DORNEMEXAnimSequence(new List<IAnimatableSequenceBlock>
                {
                    new DORNEMEXAnimSequenceSound(AudioSystem.UISound.ScreenTransitionOut, DOES_BLOCK),
                    new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_animator, UNPRESENT_DISPLAY, IS_NOT_LOOPING), DOES_BLOCK),
                    new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_animator, UNPRESENT_WINNER, IS_NOT_LOOPING), DOES_BLOCK)
                }, false);
            // Plays the transition-out sound, then unpresents the display, then the winner panel,
            // each block waiting for the one before.
            yield return m_anim_system.PlayTransition(seq, MUTES_ON_SKIP);
        }

        private IEnumerator animate_display_on()
        {
            // Set before the animation, matching animate_display_off, so a later hide request sees
            // the display as up.
            m_display_is_up = true;

            var seq = new DORNEMEXAnimSequence(new List<IAnimatableSequenceBlock>
                {
                    new DORNEMEXAnimSequenceSound(AudioSystem.UISound.ScreenTransitionIn, DOES_BLOCK),
                    new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_animator, PRESENT_DISPLAY, IS_NOT_LOOPING), DOES_BLOCK)
                }, false);

            // Plays the transition-in sound, then the present animation.
            yield return m_anim_system.PlayTransition(seq, MUTES_ON_SKIP);
        }
        /************************************************************************************************************************/
        private IEnumerator show_button_pop_out_bar(bool show)
        {
            // Transitions run only on a change of state; repeated requests with the same value
            // only rewrite the flag.
            if (show && !m_home_buttons_are_up)
            {
                yield return m_season_home_controller.TransitionOn();
            }

            if (!show && m_home_buttons_are_up)
            {
                yield return m_season_home_controller.TransitionOff();
            }
            m_home_buttons_are_up = show;
        }
        /************************************************************************************************************************/

        private IEnumerator on_interact()
        {
            // Hands the press to the menu controller and waits for whatever that interaction
            // plays.
            yield return m_season_home_controller.Interact();
        }

        private void fill_in_progress_display(BigDisplayParams bdp)
        {
            IEventInfo info = bdp.seasonEventInfo.eventInfo;

            // Lap count is the main-event lap count for this event under the race length in the
            // current track settings.
            int lapCount = TrackSettingsConfig.GetRaceLengthInfo(GSProxy.gameState.GetTrackSettingsData().raceLength).GetLapCountForEvent(info).GetMainEventLaps();

            m_progress_track_name.text = info.track.trackName;
            // The league is always passed as LeagueId.Invalid, followed by two false flags.
            m_track_info.SetData(info.track.trackMapData.GetSprite()
                , info.track.location
                , info.track.trackLength
                , lapCount
                , info.track.trackBankingType
                , bdp.seasonEventInfo.winningsValue
                , info.timeOfDay
                 , LeagueId.Invalid
                , false
                , false);
        }

        private void fill_in_status_display(int current_race_idx, int total_race_count, int season_count, int current_week_count)
        {
            // Converts the zero-based race index to one-based for the title, so index 0 shows
            // "Race 1".
            set_season_title(season_count, current_race_idx + 1);

            // races completed
            m_races_completed_fill_bar.SetFillBar(current_race_idx, total_race_count, false);
            // For example, race index 3 of 12 gives 0.25, which goes into the percentage text with
            // " Complete" appended.
            float complete_race_percentage = (float)(current_race_idx) / (float)total_race_count;
            m_races_completed_text.text = StringUtil.MakePercentageString(complete_race_percentage) + " Complete";

            // place in standings
            ISeasonProgressPlayerViewModel vm = GSProxy.gameState.GetSeasonProgressPlayerViewModel();
            GSProxy.gameState.GetSeasonProgressViewModel();
            int place = vm.GetBracketPos();
            // A negative bracket position shows "--"; position 0 becomes the ordinal of 1.
            m_place_text.text = (place >= 0) ? StringUtil.MakeOrdinalString(place + 1) : "--";
        }

        private void set_season_title(int season_count, int current_race_idx)
        {
            // Season 0 gives "Intro Season - Race 1"; season 2 with race 5 gives "Season 2 - Race
            // 5".
            string title = season_count > 0 ? ("Season " + season_count) : "Intro Season";
            title += " - Race " + current_race_idx;
            m_season_title_text.text = title;
        }

        private void fill_in_car_part_conditions(List<CarPartScreenDisplay> car_parts)
        {
            // A null list hides the whole condition section and leaves the slots untouched.
            m_car_condtion_display.SetActive(car_parts != null);

            if (car_parts != null)
            {
                int idx = 0;
                for (; idx < car_parts.Count; ++idx)
                {
                    // Every listed part turns its slot on, including entries with no part info.
                    m_car_part_condition_displays[idx].gameObject.SetActive(true);
                    if (car_parts[idx].carPartInfo != null)
                    {
                        CarPartDisplay cpCurrent = car_parts[idx].carPartInfo;
                        // The same condition, skill and status values go into both pairs of
                        // arguments.
                        m_car_part_condition_displays[idx].Initialize(cpCurrent.icon, CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(cpCurrent.partType), cpCurrent.conditionMax, cpCurrent.performanceSkillMax, cpCurrent.condition, cpCurrent.performanceSkill, cpCurrent.condition, cpCurrent.performanceSkill, cpCurrent.conditionStatus, cpCurrent.conditionStatus);
                    }
                    else
                    {
                        // An entry without part info gets a placeholder: no icon, empty name, zero
                        // maxima, condition -1 and worn-out status.
                        CarPartDisplay cpCurrent = new CarPartDisplay();
                        cpCurrent.partType = TeamDepartmentType.TDT_WINGS;
                        cpCurrent.condition = -1;
                        m_car_part_condition_displays[idx].Initialize(null, "", 0, 0, cpCurrent.condition, 0, cpCurrent.condition, 0, CarPartConditionStatus.CPCS_WORN_OUT, CarPartConditionStatus.CPCS_WORN_OUT);
                    }
                }
                // Only the one slot right after the last filled one is hidden; with 3 parts and 5
                // slots, slot 3 is hidden and slot 4 keeps its earlier state.
                if (idx < m_car_part_condition_displays.Length)
                {
                    m_car_part_condition_displays[idx].gameObject.SetActive(false);
                }
            }
        }
        /************************************************************************************************************************/
        private void update_total_performance(CarPerformanceDisplayPacket cdp)
        {
            // The last argument is always 0.
            m_performance_ring.Initialize(cdp.maxPossible, cdp.maxInstalled, cdp.totalInstalled, 0);
        }
        /************************************************************************************************************************/
        private void fill_in_incentive_display(BigDisplayParams displayParams)
        {
            // Visibility needs both the showIncentive flag and an incentive, but the payout text
            // below depends only on whether an incentive exists.
            m_incentive_display.gameObject.SetActive(displayParams.showIncentive && displayParams.incentive != null);

            if (displayParams.incentive != null)
            {
                IncentiveDisplay incentive = displayParams.incentive;

                // Built from the first goal only, so goals must have at least one entry; e.g. goal
                // races 3 with an incentive window of 5 gives "3 <description> within 5 race" plus
                // the plural suffix.
                string name = (incentive.goals[0].numberOfRaces + " " + incentive.goals[0].goalDescription + " within " + incentive.numberOfRaces + " race" + StringUtil.PluralSuffix(incentive.numberOfRaces));

                m_incentive_display.SetData(name
                    , incentive.numberOfRaces
                    , incentive.numberOfRacesCompleted
                    , incentive.goals[0].performanceHistory);

                // The payout is shown as cash text; with no incentive it reads "--".
                m_incentive_payout.text = StringUtil.MakeCashString(incentive.payout);
            }
            else
            {
                m_incentive_payout.text = "--";
            }
        }
        /************************************************************************************************************************/
        private void fill_in_managers_display(BigDisplayParams displayParams)
        {
            {
                // With a manager present, the name, two factor bonuses as display percentages, a
                // photo and the business color are shown; otherwise SetData with no arguments is
                // used.
                if (displayParams.businessManager != null)
                {
                    m_business_mgr.SetData(true, "Business Manager", displayParams.businessManager.GetName(),
                        CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(displayParams.businessManager.GetIncentivePayoutFactor()), "Sponsor Goal Bonus",
                        CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(displayParams.businessManager.GetMerchPayoutFactor()), "Merch Bonus",
                        displayParams.businessManager.GetPhoto(), MachStyleSupplier.careerBusinessManagerColor);
                }
                else
                {
                    m_business_mgr.SetData();
                }
            }
            {
                // Same pattern as the business manager, with the parts and repair cost factors
                // shown as discounts.
                if (displayParams.facilityManager != null)
                {
                    m_facility_mgr.SetData(true, "Facility Manager", displayParams.facilityManager.GetName(),
                        CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(displayParams.facilityManager.GetPartsCostFactor()), "Car Part Discount",
                        CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(displayParams.facilityManager.GetRepairCostFactor()), "Repair Discount",
                        displayParams.facilityManager.GetPhoto(), MachStyleSupplier.careerFacilityManagerColor);
                }
                else
                {
                    m_facility_mgr.SetData();
                }
            }

            // The box color follows the hireable manager's type; any type other than business or
            // facility gets the disabled color.
            if (displayParams.hireableManager != null)
            {
                m_hireable_mgr_box.gameObject.SetActive(true);

                switch (displayParams.hireableManager.GetManagerType())
                {
                    case CompanyManagerType.BUSINESS:
                        {
                            m_hireable_mgr_box.color = MachStyleSupplier.careerBusinessManagerColor;
                        }
                        break;
                    case CompanyManagerType.FACILITY:
                        {
                            m_hireable_mgr_box.color = MachStyleSupplier.careerFacilityManagerColor;
                        }
                        break;
                    default:
                        {
                            m_hireable_mgr_box.color = MachStyleSupplier.careerManagerColorDisabled;
                        }
                        break;
                }
            }
            else
            {
                m_hireable_mgr_box.gameObject.SetActive(false);
            }
        }
        /************************************************************************************************************************/
        private void set_button_prompt_visibility(ShowButtonPromptsParams p)
        {
            // Cancel, Alt1 and Alt2 prompts follow the parameters; Accept prompts and any other
            // button type are left as they are.
            foreach (DORNEMEX.UI.Elements.ButtonPrompt prompt in m_button_prompts)
            {
                switch (prompt.buttonPromptButton)
                {
                    case CONTROLLER_BUTTONS.ACCEPT:
                        break;
                    case CONTROLLER_BUTTONS.CANCEL:
                        prompt.gameObject.SetActive(p.showCancel);
                        break;
                    case CONTROLLER_BUTTONS.ALT1:
                        prompt.gameObject.SetActive(p.showAlt1);
                        break;
                    case CONTROLLER_BUTTONS.ALT2:
                        prompt.gameObject.SetActive(p.showAlt2);
                        break;
                }
            }
        }

        private void set_accept_button_text(string text)
        {
        }

        /// <summary>
        /// Returns the first prompt whose button type matches, or null when none does.
        /// </summary>
        private DORNEMEX.UI.Elements.ButtonPrompt find_button(CONTROLLER_BUTTONS button_type)
        {
            foreach (DORNEMEX.UI.Elements.ButtonPrompt prompt in m_button_prompts)
            {
                if (prompt.buttonPromptButton == button_type)
                {
                    return prompt;
                }
            }
            return null;
        }
        /************************************************************************************************************************/
        private void init_career_status_display()
        {
            // Needs a Career_TabRoot on this object or one of its parents to supply the shared
            // status bar.
            m_career_status = GetComponentInParent<Career_TabRoot.Career_TabRoot>().GetCareerStatusDisplay();
        }

        private void set_career_bar_display(CareerStatusDisplay display_info)
        {
            // Sets all three counts at once with no animation, unlike the money and fan updates
            // below.
            m_career_status.SetData(display_info.moneyCount, display_info.fanCount, display_info.starCount);
        }

        private IEnumerator update_money_display(long new_money)
        {
            // The bar builds the money change animation and the animation system plays it, passing
            // true in the same slot where MUTES_ON_SKIP is used elsewhere.
            yield return m_anim_system.PlayTransition(m_career_status.UpdateMoney(new_money), true);
        }

        private IEnumerator update_fans_display(long new_fans)
        {
            // Same as the money update, but for the fan count.
            yield return m_anim_system.PlayTransition(m_career_status.UpdateFans(new_fans), true);
        }
    }
}
