/*
 * Runs the car preview step of the career flow. Career progress decides whether the alternate
 * button edits a custom car or cycles through paint schemes. After that, input is polled every
 * frame until the player accepts or chooses to edit. The setup in mach_init fills the fields that
 * mach_update and the helpers read, including an appearance list that is built only for
 * non-owners. Accepting commits the chosen paint to the player state and exits forward. Cycling
 * asks the screen to animate, then starts a coroutine that swaps the displayed car.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;

using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Career_CarPreview
{
    /* Modal return value */
    public class Career_CarPreviewReturn : HandlerReturn
    {
        public ReturnValue returnValue;

        public Career_CarPreviewReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {

        }

        public enum ReturnValue
        {
            BACK,
            FORWARD,
            EDIT
        }
    }

    /* Modal message handler */
    public class Career_CarPreviewHandler : AMachScreenHandler<Career_CarPreviewReturn>
    {
        /// <summary>
        /// m_current_series, m_start_appearance and m_car_appearances are set only in the non-owner
        /// branch of mach_init; the other methods read them only when m_has_multiple_paints is
        /// true.
        /// </summary>
        private LeagueId m_current_series;
        private PersonaId m_replaced_persona;
        private CarAppearanceId m_start_appearance;
        private List<CarAppearanceId> m_car_appearances;
        private bool m_is_owner;
        private bool m_has_multiple_paints;

        private const string OWNER_TEXT = "Edit Car Style";
        private const string DRIVER_TEXT = "Next Paintjob";

        public Career_CarPreviewHandler(HandlerAction action_to_enter)
            : base(typeof(Career_CarPreview).ToString(), action_to_enter)
        {
        }

        #region MACH_STATE_CONTRACT
        protected override void mach_init()
        {
            base.mach_init();

            // Owners of a custom car get an edit button and never a paint list.
            // m_has_multiple_paints is forced to false, which keeps the cycling and commit code
            // away from m_car_appearances.
            m_is_owner = is_owner();

            if (m_is_owner)
            {
                m_has_multiple_paints = false;
                m_screen.DoImmediateAction("ShowAlt1Button", true);
                m_screen.DoImmediateAction("SetAlt1Text", OWNER_TEXT);
            }
            else
            {
                m_screen.DoImmediateAction("SetAlt1Text", DRIVER_TEXT);

                var myLeagueInfo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
                m_current_series = myLeagueInfo.id;

                m_start_appearance = get_career_progress().GetPlayerCarAppearance(m_current_series);
                // The paint options are those of the persona that owns the car's current
                // appearance.
                var person_id = CarAppearanceManager.GetPersonaForCarAppearance(m_start_appearance);

                m_car_appearances = CarAppearanceManager.GetCarAppearancesForPersona(person_id, false);
                // With only one appearance there is nothing to cycle, so the button stays hidden.
                m_has_multiple_paints = m_car_appearances.Count > 1;

                m_screen.DoImmediateAction("ShowAlt1Button", m_has_multiple_paints);
            }
        }

        protected override IEnumerator mach_update()
        {
            bool exit = false;
            // Cycling starts from the appearance currently on the car; without multiple paints,
            // index 0 is never used for a lookup.
            int selected_appearance_index = !m_has_multiple_paints ? 0
                                          : m_car_appearances.FindIndex(c => { return c == m_start_appearance; });

            while (!exit)
            {
                // Accept and edit end the loop after setting a return value, while cycling leaves
                // it running.
                if (m_input_state.ACCEPT_BTN)
                {
                    if (m_has_multiple_paints)
                    {
                        // The choice is committed only on accept, so cycling alone never changes
                        // the saved appearance.
                        get_career_player_state().SetPlayerTeamAppearance(m_current_series, m_car_appearances[selected_appearance_index]);
                    }

                    var forwardReturn = new Career_CarPreviewReturn(HandlerAction.HA_ACCEPT_NO_ANIM);
                    forwardReturn.returnValue = Career_CarPreviewReturn.ReturnValue.FORWARD;
                    SetReturnValue(forwardReturn);

                    exit = true;
                }
                else if (m_input_state.ALT1_BTN)
                {
                    if (m_is_owner)
                    {
                        var editReturn = new Career_CarPreviewReturn(HandlerAction.HA_OPTION_WITH_ANIM);
                        editReturn.returnValue = Career_CarPreviewReturn.ReturnValue.EDIT;
                        SetReturnValue(editReturn);

                        exit = true;
                    }
                    else if (m_has_multiple_paints)
                    {
                        // Waits for the screen's interact animation before advancing to the next
                        // paint.
                        yield return m_screen.DoAction("OnInteract");

                        // The index wraps around: with 3 appearances at index 2, the next one is
                        // (2 + 1) % 3 = 0.
                        selected_appearance_index = (selected_appearance_index + 1) % m_car_appearances.Count;
                        update_car_appearance(selected_appearance_index);
                    }
                }

                // Yields one frame per pass, so input is polled once per frame.
                yield return null;
            }
        }
        #endregion

        #region ACTIONS
        public override Career_CarPreviewReturn GetExitValue()
        {
            // An exit carries only the HA_EXIT action and no ReturnValue choice.
            return new Career_CarPreviewReturn(HandlerAction.HA_EXIT);
        }
        #endregion

        #region HELPER_METHODS
        private void update_car_appearance(int paint_scheme_index)
        {
            // Started as a separate coroutine rather than yielded, so the input loop keeps running
            // while the car updates.
            DORNEMEXCoroutine.StartCoroutine(set_car_appearance(m_car_appearances[paint_scheme_index]));
        }

        private IEnumerator set_car_appearance(CarAppearanceId appearance_id)
        {
            // If the appearance is not in the list of appearances for the replaced persona
            if (m_car_appearances.Find(x => x == appearance_id) == null)
            {
                appearance_id = m_car_appearances[0];
            }

            yield return UICar.SetCarAppearanceQuick(appearance_id, null);
        }

        private bool is_owner()
        {
            var myLeagueInfo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
            var leagueId = myLeagueInfo.id;
            // Being an owner means driving a custom car in the current league.
            return get_career_progress().IsPlayerDrivingCustomCar(leagueId);
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }

        private ICareerPlayerState get_career_player_state()
        {
            return get_career_progress().GetCareerPlayerState();
        }
        #endregion
    }
}
