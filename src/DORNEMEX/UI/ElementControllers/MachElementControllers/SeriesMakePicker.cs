/*
 * Builds a series list from the unlocked leagues and a make list from the make_logos sprites, and
 * puts each into its own ScrollingTripleVList. It then runs a three-state picker: Accept and Back
 * coroutines move it between SERIES_SELECT, MAKE_SELECT and DONE, and SelectUp/SelectDown go to
 * whichever list the current state names. Init must run before Show, because Show uses the
 * animation system and lists that Init stores. Callers read DonePicking after each button
 * coroutine and can call Resume to pick again. The chosen chassis and manufacturer are read back
 * from the two large picker controllers, not from the triple lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements.MachElements;

using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class SeriesMakePicker : MonoBehaviour
    {
        enum SMPState
        {
            SERIES_SELECT,
            MAKE_SELECT,
            DONE
        }

        protected const bool ALLOW_MAKE_SELECT = false; // Underlying features all implemented; it's just a question of whether we let players choose a make.

        [SerializeField] protected BasicScrollingPickerVerticalMenuController m_large_series_picker_controller = null;
        [SerializeField] protected BasicScrollingPickerVerticalMenuController m_large_make_picker_controller = null;
        [SerializeField] protected GameObject [] m_things_that_slide_to_selected_item = null;
        [SerializeField] protected Image[] m_things_that_need_background_texture = null;

        [SerializeField] protected Animator m_anim = null;
        [SerializeField] protected ScrollingTripleVList m_series_lists = null;
        [SerializeField] protected ScrollingTripleVList m_makes_lists = null;
        
        [SerializeField] protected Sprite[] make_logos = null;

        List<MachBasicMenuDataElement> m_our_series_selections = new List<MachBasicMenuDataElement>();
        List<MachBasicMenuDataElement> m_our_make_selections = new List<MachBasicMenuDataElement>();

        private const bool NOT_SKIPPABLE = false;
        private const bool NOT_LOOPING = false;

        private const string ANIM_STATE_REVEAL_SERIES = "SeriesMakePicker_Show";
        private const string ANIM_STATE_HIDE_SERIES = "SeriesMakePicker_Hide";
        private const string ANIM_STATE_REVEAL_MAKES = "SeriesMakePicker_ShowMake";
        private const string ANIM_STATE_HIDE_MAKES = "SeriesMakePicker_HideMake";

        private DORNEMEXAnimationSystem m_anim_system = null;
        private SMPState m_state = SMPState.SERIES_SELECT;

        private float m_initial_offset = 0.0f; // Needed so later stages start fully on as well.

        public void Init(DORNEMEXAnimationSystem anim_system)
        {
            m_anim_system = anim_system;

            m_our_series_selections.Clear();
            // Each unlocked league adds one entry. Its ID is its position in the list as a string,
            // and its payload is the league's ChassisId. get_chassis_idx and GetSelectedChassis
            // later read that payload back as ChassisId, so the payload type must stay the same.
            LeagueManager.ForAllUnlockedLeagues(id => {
                /*
                    GET INFO FROM LEAGUE MANAGER THAT WE ACTUALLY CARE ABOUT
                 */
                IChassisInfo chassis = LeagueManager.GetChassisForLeague(id);
                Sprite       logo    = LeagueManager.Instance.GetLeagueInfo(id).logo;
                // ( "0", "1", "2", etc. )
                string idx_id = m_our_series_selections.Count.ToString();

                MachBasicMenuDataElement chassis_category = new MachBasicMenuDataElement(idx_id, logo);
                chassis_category.SetPayload(chassis.id);

                m_our_series_selections.Add(chassis_category);
            });

            // Makes are inherently sort of associated with chassis, though only indirectly... by tireset.
            m_our_make_selections.Clear();
            // Make entries come from the default league's chassis, not from the chosen series.
            // There is one entry per sprite in make_logos, so an empty array gives an empty makes
            // list. As with series, each entry's ID is its index as a string.
            IChassisInfo chassis_info = LeagueManager.GetChassisForLeague( LeagueManager.Instance.GetDefaultLeagueId() );
            for(int i = 0; i < make_logos.Length; ++i)
            {
                ManufacturerInfo manufacturer = chassis_info.manufacturers[0];
                
                // ( "0", "1", "2", etc. ) <- kind of dumb, but whatever, it works.
                string idx_id = m_our_make_selections.Count.ToString();

                MachBasicMenuDataElement make_category = new MachBasicMenuDataElement(idx_id, make_logos[i]);
                make_category.SetPayload(manufacturer);

                m_our_make_selections.Add(make_category);
            }

            // Both triple lists are initialised only after their data lists are filled, and they
            // get the animation system passed into Init.
            m_series_lists.Init(m_anim_system, m_our_series_selections);
            m_makes_lists.Init(m_anim_system, m_our_make_selections);

            // Every listed background image is tinted with the selected-wrapper colour from
            // MachStyleSupplier.
            for(int i = 0; i < m_things_that_need_background_texture.Length; ++i)
            {
                m_things_that_need_background_texture[i].color = MachStyleSupplier.verticalListWrapperSelected;
            }
        }

        /// <summary>
        /// Moves each sliding object to world height offset_y and keeps its x and z. For example,
        /// an object at (4, 1, 0) with offset_y 2.5 ends at (4, 2.5, 0).
        /// </summary>
        private void init_lists(float offset_y, DORNEMEXAnimationSystem anim_system)
        {
            for(int i = 0; i < m_things_that_slide_to_selected_item.Length; ++i)
            {
                Vector3 p = m_things_that_slide_to_selected_item[i].transform.position;
                p.y = offset_y;
                m_things_that_slide_to_selected_item[i].transform.position = p;
            }
        }

        /// <summary>
        /// Linear search by ChassisId payload. It returns the list position of the first match, or
        /// -1 when no unlocked league uses that chassis.
        /// </summary>
        private int get_chassis_idx(ChassisId chassis)
        {
            for(int i = 0; i < m_our_series_selections.Count; ++i)
            {
                if(m_our_series_selections[i].GetPayload<ChassisId>() == chassis)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search for makes, comparing the id of each entry's ManufacturerInfo payload. It
        /// returns -1 when nothing matches.
        /// </summary>
        private int get_mfr_idx(ManufacturerId mfr)
        {
            for(int i = 0; i < m_our_make_selections.Count; ++i)
            {
                if(m_our_make_selections[i].GetPayload<ManufacturerInfo>().id == mfr)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts every showing at series selection, even if the last session ended in make
        /// selection. It positions the sliders, preselects the given chassis and make, plays the
        /// two sounds, and finishes only when the reveal transition has played.
        /// </summary>
        public IEnumerator Show(float offset_y, ChassisId chassis, ManufacturerId mfr)
        {
            /*
                DETERMINE INITIAL SELECTION
             */
            m_state = SMPState.SERIES_SELECT;
            init_lists(offset_y, m_anim_system);

            // Needed so later stages start fully on as well.
            m_initial_offset = offset_y;

            // These indices are passed straight to the lists' Show calls, including -1 when the
            // given chassis or make is not in the lists.
            int chassis_idx = get_chassis_idx(chassis);
            int mfr_idx     = get_mfr_idx(mfr);

            /*
                SET SCROLLING PICKER's SELECTION
             */

            m_series_lists.Show(offset_y, chassis_idx);
            m_makes_lists.Show(offset_y, mfr_idx);

            /*
                PLAY ANIMATIONS
             */
            
            DORNEMEXAudio.PlayUISound(UISound.Action);
            DORNEMEXAudio.PlayUISound(UISound.PopupPresent);

            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_STATE_REVEAL_SERIES);
            yield return m_anim_system.PlayTransition(anim);
        }

        /// <summary>
        /// Only plays the hide sound and transition; m_state is left as it is.
        /// </summary>
        public IEnumerator HideSeries()
        {
            DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);

            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_STATE_HIDE_SERIES);
            yield return m_anim_system.PlayTransition(anim);
        }

        // State machine! THROUGHOUT THE................ GAAAAAAME.
        public IEnumerator AcceptButtonPressed()
        {
            // In SERIES_SELECT, accepting either ends picking at once or opens the make stage,
            // depending on what Util.AlwaysTrue() returns.
            if(m_state == SMPState.SERIES_SELECT)
            {
                DORNEMEXAudio.PlayUISound(UISound.Action);

                if(Util.AlwaysTrue())
                {
                    DORNEMEXAudio.PlayUISound(UISound.Action);
                    m_state = SMPState.DONE;
                }
                else
                {
                    // Looks up the chassis chosen in the large series picker and the manufacturer
                    // of the player's paint kit for it. That manufacturer's position among the
                    // chassis manufacturers preselects the makes list, which opens at the offset
                    // saved in Show. FindIndex gives -1 if the manufacturer is not found.
                    IChassisInfo chassis_info = ChassisManager.GetChassisInfo(m_large_series_picker_controller.GetSelectedPayload<ChassisId>());
                    ManufacturerId mfr_id = GSProxy.playerState.GetPaintKitDefinition(chassis_info.id).manufacturer;
                    int mfr_idx = chassis_info.manufacturers.FindIndex(m => m.id == mfr_id);

                    m_makes_lists.Show(m_initial_offset, mfr_idx);

                    /*
                        PLAY ANIMATIONS
                     */
                    DORNEMEXAudio.PlayUISound(UISound.PopupPresent);

                    DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_STATE_REVEAL_MAKES);
                    yield return m_anim_system.PlayTransition(anim);

                    // The state becomes MAKE_SELECT only after the reveal transition has finished.
                    m_state = SMPState.MAKE_SELECT;
                }
            }
            else if(m_state == SMPState.MAKE_SELECT)
            {
                DORNEMEXAudio.PlayUISound(UISound.Action);
                m_state = SMPState.DONE;
            }
            // Every path yields at least once, so in DONE the coroutine does nothing but finish
            // after one frame.
            yield return null;
        }

        /// <summary>
        /// Back from series selection ends picking just as accept does. Back from make selection
        /// hides the makes panel and returns to series selection, but only after the hide
        /// transition ends. In DONE it has no effect.
        /// </summary>
        public IEnumerator BackButtonPressed()
        {
            if(m_state == SMPState.SERIES_SELECT)
            {
                DORNEMEXAudio.PlayUISound(UISound.Back);
                m_state = SMPState.DONE;
            }
            else if(m_state == SMPState.MAKE_SELECT)
            {
                DORNEMEXAudio.PlayUISound(UISound.Back);
                DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);
                DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_STATE_HIDE_MAKES);
                yield return m_anim_system.PlayTransition(anim);
                m_state = SMPState.SERIES_SELECT;
            }
            yield return null;
        }

        /// <summary>
        /// Stops the given decoration only when the animation system reports it as playing.
        /// </summary>
        private void stop_if_playing_anim(DORNEMEXAnimSequence anim)
        {
            if(m_anim_system.IsDecorationPlaying(anim))
            {
                m_anim_system.StopDecoration(anim);
            }
        }

        /// <summary>
        /// The wrap flag is taken from the large picker at its current value before the triple list
        /// moves. In DONE the input is ignored.
        /// </summary>
        public void SelectUp()
        {
            if(m_state == SMPState.SERIES_SELECT)
            {
                bool should_wrap_up = m_large_series_picker_controller.WillWrapOnUpAtThisValue();
                m_series_lists.SelectUp(should_wrap_up);
            }
            else if(m_state == SMPState.MAKE_SELECT)
            {
                bool should_wrap_up = m_large_make_picker_controller.WillWrapOnUpAtThisValue();
                m_makes_lists.SelectUp(should_wrap_up);
            }
        }

        /// <summary>
        /// Mirror of SelectUp for the downward direction.
        /// </summary>
        public void SelectDown()
        {
            if(m_state == SMPState.SERIES_SELECT)
            {
                bool should_wrap_down = m_large_series_picker_controller.WillWrapOnDownAtThisValue();
                m_series_lists.SelectDown(should_wrap_down);
            }
            else if(m_state == SMPState.MAKE_SELECT)
            {
                bool should_wrap_down = m_large_make_picker_controller.WillWrapOnDownAtThisValue();
                m_makes_lists.SelectDown(should_wrap_down);
            }
        }

        public string GetSelected()
        {
            return m_large_series_picker_controller.GetCurrentSelectedID();
        }

        /// <summary>
        /// Relies on the series IDs being list positions ("0", "1", ...). For example, a selected
        /// ID "2" returns the third series entry. An ID that is not an integer makes int.Parse
        /// throw.
        /// </summary>
        public MachBasicMenuDataElement GetSelectedPayload()
        {
            int id = int.Parse( GetSelected() );
            return m_our_series_selections[id];
        }

        public bool DonePicking()
        {
            return m_state == SMPState.DONE;
        }

        /// <summary>
        /// Returns the picker to an input-taking state after DONE. Which state it picks depends on
        /// Util.AlwaysTrue().
        /// </summary>
        public void Resume()
        {
            if(Util.AlwaysTrue())
            {
                m_state = SMPState.SERIES_SELECT;
            }
            else
            {
                m_state = SMPState.MAKE_SELECT;
            }
        }

        /// <summary>
        /// Payload types must match what Init stored: ChassisId for series and ManufacturerInfo for
        /// makes.
        /// </summary>
        public ChassisId GetSelectedChassis()
        {
            return m_large_series_picker_controller.GetSelectedPayload<ChassisId>();
        }

        public ManufacturerInfo GetSelectedManufacturer()
        {
            return m_large_make_picker_controller.GetSelectedPayload<ManufacturerInfo>();
        }
    }
}
