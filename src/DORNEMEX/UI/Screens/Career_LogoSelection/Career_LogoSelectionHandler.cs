/*
 * Runs the logo selection step that picks a team logo and a company name for the career. mach_init
 * asks the screen to build its display from the company's custom logo list, and hides the back
 * button when the company is on its intro path, where cancel is also ignored. mach_update polls
 * input each frame. Accept takes the selected logo's own team name or, for the logo named
 * "custom", prompts with the platform keyboard until a non-blank name is entered or the keyboard
 * is canceled, then exits with the logo id and the name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Career_LogoSelection
{
    public class Career_LogoSelectionReturn : HandlerReturn
    {
        /// <summary>
        /// Set to true only on the successful accept path; the cancel and exit results leave it
        /// false.
        /// </summary>
        public bool accept;
        public CustomTeamLogoId selectedLogo;
        public string teamName;

        public Career_LogoSelectionReturn( HandlerAction action_to_exit ) : base( action_to_exit ){}
    }

    public class Career_LogoSelectionHandler :
        AMachScreenHandler<Career_LogoSelectionReturn>
    {
        private bool m_should_exit = false;
        /// <summary>
        /// Passed to the keyboard as the maximum name length.
        /// </summary>
        private const int NAME_SIZE_LIMIT = 26;
        private bool m_is_intro = false;

        protected override void mach_init()
        {
            init_logo_list();
            //We are not coming from Main Menu but from league start and are now creating the company
            m_is_intro = get_career_company().ShouldTakeIntroPath();
            // The back button is shown only when the intro path is not being taken.
            m_screen.DoImmediateAction<bool>("ShowBackButton", !m_is_intro);
        }

        protected override IEnumerator mach_update()
        {
            while( !m_should_exit )
            {
                // On the intro path, cancel is ignored and the checks fall through to accept, left
                // and right.
                if( m_input_state.CANCEL_BTN && !m_is_intro)
                {
                    SetReturnValue( new Career_LogoSelectionReturn( HandlerAction.HA_BACK_ALT ) );
                    m_should_exit = true;
                }
                else if( m_input_state.ACCEPT_BTN )
                {
                    var ret_val = new Career_LogoSelectionReturn( HandlerAction.HA_ACCEPT );

                    ICustomTeamLogo custom_team_logo = m_screen.GetValue<ICustomTeamLogo>("GetSelectedPayload");
                    string name = null;

                    // The comparison is case-insensitive through ToLower. The loop condition never
                    // changes while it runs, so only the two break statements leave it.
                    while (custom_team_logo.teamName.ToLower() == "custom") // 'custom' logo selected
                    {
                        var custom_team_name_keyboard =
                            PlatformProxy.platformUserFeatures.GetKeyboard();
                        yield return custom_team_name_keyboard.ShowKeyboard(
                            "Company Name Entry",
                          "Please enter a name for your company", NAME_SIZE_LIMIT );

                        // Exit states other than ACCEPTED and CANCELED fall through both
                        // branches, so the keyboard is shown again.
                        if (custom_team_name_keyboard.GetLastResult().exit_state == PlatformKeyboardExitState.ACCEPTED)
                        {
                            name = custom_team_name_keyboard.GetLastResult().text;
                            // Formatting is stripped before the blank check, so a name that
                            // becomes empty after stripping also triggers the error popup.
                            name = StringUtil.RemoveCharacterSetFromString(name, StringUtil.RemoveCharacterSetType.StringAndRichTextFormatting);

                            if (string.IsNullOrEmpty(name))
                            {
                                var popup_missing =
                                    new BasicPopupHandler(
                                        HandlerAction.HA_ERROR,
                                        "Missing Company Name",
                                        "The name field cannot be blank. Please enter a new name.",
                                        true );

                                yield return MachUIWindowManager.DoScreen(
                                    popup_missing );
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if( custom_team_name_keyboard.GetLastResult().exit_state == PlatformKeyboardExitState.CANCELED )
                        {
                            // Cancel leaves name as it was: null, or empty if an earlier entry was
                            // blank, and either way no result is returned.
                            break;
                        }
                    }
                    // For example, a logo named "custom" with the entry "Apex" yields "Apex"; any
                    // other logo uses its own team name and ignores the keyboard.
                    name = (custom_team_logo.teamName.ToLower() != "custom") ? custom_team_logo.teamName : name;
                    // If the name is empty, the handler stays on the selection screen instead of
                    // exiting.
                    if (!string.IsNullOrEmpty(name))
                    {
                        ret_val.selectedLogo = custom_team_logo.id;
                        ret_val.teamName = name;
                        ret_val.accept = true;

                        SetReturnValue( ret_val );

                        m_should_exit = true;
                    }
                }
                else if( m_input_state.LEFT)
                {
                     m_screen.DoImmediateAction( "SelectLeft" );
                }
                else if( m_input_state.RIGHT )
                {
                    m_screen.DoImmediateAction( "SelectRight");
                }
                yield return null;
            }
        } // mach_update()

        public override Career_LogoSelectionReturn GetExitValue()
        {
            return new Career_LogoSelectionReturn( HandlerAction.HA_EXIT );
        }

        public Career_LogoSelectionHandler()
            : base( typeof( Career_LogoSelection ).ToString(), HandlerAction.HA_PRESENT)
        {
        } // Career_LogoSelectionHandler()

        /// <summary>
        /// The company's logo list is sent to the screen under "CreateDisplay".
        /// </summary>
        void init_logo_list()
        {
            ICustomTeamLogoList logos = get_career_company().GetCustomTeamLogoList();
            m_screen.DoImmediateAction<ICustomTeamLogoList>("CreateDisplay", logos);
        }
        private DORNEMEX.GameState.ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }

    } // Career_LogoSelectionHandler
}
