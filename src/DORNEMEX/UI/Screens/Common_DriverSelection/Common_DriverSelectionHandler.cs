/*
 * Runs the driver-selection screen for one player index, optionally as a split-screen player. On
 * init it may spawn an animated driver model on the UI car, and on transition on it asks the
 * screen to build its rows and then set the split-screen display. A player other than the first
 * must first have a primary controller, with an assignment popup offered. Input is then read until
 * a return value is set. Accepting an unlocked appearance writes the persona and appearance into
 * the game state's selected drivers, and leaving destroys any spawned model.
 */
using System.Collections;
using UnityEngine;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.CharacterManager;
using DORNEMEX.UI.Screens.Popups.BasicPopup;

namespace DORNEMEX.UI.Screens.Common_DriverSelection
{
	public class Common_DriverSelectionHandler : AMachScreenHandler<Common_DriverSelectionReturn>
	{
		bool m_is_split_screen;
		int m_player_idx;
		DORNEMEX.CharacterManager.ICharacterInstance m_driver_ci;

		/// <summary>
		/// Single-player form: split screen is off.
		/// </summary>
		public Common_DriverSelectionHandler(int player_idx, HandlerAction handlerAction) : base(typeof(Common_DriverSelection).ToString(), handlerAction)
		{
			m_player_idx = player_idx;
			m_is_split_screen = false;
		}

		public Common_DriverSelectionHandler(int player_idx, bool is_split_screen, HandlerAction handlerAction) : base(typeof(Common_DriverSelection).ToString(), handlerAction)
		{
			m_player_idx = player_idx;
			m_is_split_screen = is_split_screen;
		}

		void create_driver_model()
		{
			// Parenting with worldPositionStays false makes the chassis-specific position and
			// rotation below local to the car's attach point, and the scale is reset to one.
			m_driver_ci = CharacterManager.CharacterManager.CreateCharacter(CharacterType.CT_ANIM, 0);
			Transform attach_transform = BaseMonoSingleton<UICar, UICar>.Instance.GetAttachTransform();
			Transform driver_trans = m_driver_ci.GetGameObject().transform;
			driver_trans.SetParent(attach_transform, false);
			// The current league's info leads to its chassis, whose misc data holds the driver
			// pose and whether the driver kneels.
			LeagueId cur_league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
			ILeagueInfo cur_league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(cur_league);
			IChassisInfo chassis = ChassisManager.GetChassisInfo(cur_league_info.chassisInfo.id);
			MiscChassisData misc = chassis.GetMiscData();
			driver_trans.localPosition = misc.GetDriverSelectPos();
			driver_trans.localEulerAngles = misc.GetDriverSelectRot();
			driver_trans.localScale = Vector3.one;
			BaseMonoSingleton<UICar, UICar>.Instance.SetDriverCharacterInstance(m_driver_ci);

			Animator anim = m_driver_ci.GetGameObject().GetComponent<Animator>();
			if (misc.GetDriverSelectKneels() == true)
			{
				anim.Play("Driver01_Kneeling");
			}
		}

		protected override void mach_init()
		{
			// The model exists only when the UI car shows the driver outside it; otherwise
			// m_driver_ci stays null and transition off skips the teardown.
			if (BaseMonoSingleton<UICar, UICar>.Instance.DriverSelectShowDriverOutsideCar() == true)
			{
				create_driver_model();
			}
		}

		protected override IEnumerator mach_transition_on()
		{
			// CreateButtons must finish before ShowSplitScreen, since the split-screen call reads
			// the player index that CreateButtons stores.
			yield return m_screen.DoAction<int>("CreateButtons", m_player_idx);
			m_screen.DoImmediateAction<bool>("ShowSplitScreen", m_is_split_screen);
			yield return base.mach_transition_on();
		}

		protected override IEnumerator mach_transition_off()
		{
			yield return base.mach_transition_off();
			if (m_driver_ci != null)
			{
				// Clears the car's reference only if it still points at this model, so a driver
				// set elsewhere in the meantime stays in place.
				if (m_driver_ci == BaseMonoSingleton<UICar, UICar>.Instance.GetDriverCharacterInstance())
				{
					BaseMonoSingleton<UICar, UICar>.Instance.SetDriverCharacterInstance(null);
				}
				Object.Destroy(m_driver_ci.GetGameObject());
				m_driver_ci = null;
			}
		}

        private IDisconnectedControllerMonitor get_disconnect_controller() {
            return PlatformProxy.platformUserFeatures.GetDisconnectedControllerMonitor();
        }

        /// <summary>
        /// Lowers the disconnect monitor's player count to exclude this player: index 2 gives two
        /// players, and index 1 or 0 gives one.
        /// </summary>
        private void clear_out_extra_player() {
            get_disconnect_controller().SetNumberPlayers(Mathf.Max(1,m_player_idx));
 
            bool isMobileUnity = PlatformProxy.platformFeatures.GetPlatformType().isPC == false;

            // On non-PC platforms a non-first player's device associations are also cleared.
            if (m_player_idx != 0 && isMobileUnity)
            {
                InputSys.Global().GetPlayerControls(m_player_idx).ClearAssociatedDevices(false);
            }
        }

		protected override IEnumerator mach_update()
		{
			bool should_exit = false;
            // Only non-first players go through the controller checks; player 0 goes straight to
            // the input loop.
            if (m_player_idx!=0)
            {	
                // A pending return to another screen ends this one at once with HA_EXIT, after
                // giving focus back to player 0.
                if (ApplicationState.ShouldReturnToScreen()) 
                {
                    clear_out_extra_player();
                    MachUIWindowManager.SetFocusPlayer(0);
                    SetReturnValue(new Common_DriverSelectionReturn(HandlerAction.HA_EXIT));
                    yield break;
                }

                    // my understanding is that player to driver select, if they don't have all their controllers in the config then bounce them out
                var playerControls = InputSys.Global().GetPlayerControls(m_player_idx);
                if (!playerControls.HasPrimaryDevice()) {
                    BasicPopup_ControllerAssignmentHandler popup = new BasicPopup_ControllerAssignmentHandler (HandlerAction.HA_PRESENT, m_player_idx);
                    yield return MachUIWindowManager.DoScreen(popup);
                    // He might have closed it d/t a reconnect, or whatever else.
                    MachUIWindowManager.SetFocusPlayer(m_player_idx);
                    
                    //Because we retun directly from the controller config screen and clear our buttons in there(our main loop)
                    // 		this allows for one frame to be rendered before doing another set of updates that would query our buttons
                    //		(as they are no longer cleared until that update)
                    yield return null; 

                    // see if we have everything -- if so carry on, otherwise pop out.
                    if(!popup.GetReturnValue().accept){
                        // A declined popup ends the screen with HA_CONFIRM and skips the input
                        // loop.
                        should_exit = true;
                        SetReturnValue(new Common_DriverSelectionReturn(HandlerAction.HA_CONFIRM));
                        clear_out_extra_player();
                    }
                } else {
                    // Discards presses made before this screen took focus, then counts players up
                    // to and including this one, so index 1 gives two.
                    playerControls.ClearButtonHits();

                    MachUIWindowManager.SetFocusPlayer(m_player_idx);
                    get_disconnect_controller().SetNumberPlayers(m_player_idx+1);
                }
            }

			while (!should_exit)
			{
				CarAppearanceId appearance = m_screen.GetValue<CarAppearanceId>("GetSelectedCarAppearance");
				bool is_appearance_locked = false;
				// Without a valid selection the appearance is treated as unlocked.
				if (appearance != null)
				{
					is_appearance_locked = CarAppearanceManager.IsCarAppearanceLocked(appearance);
				}
				if (m_input_state.ACCEPT_BTN)
				{
					if (is_appearance_locked)
					{
                        // Without a marketplace a locked appearance cannot be accepted, and the
                        // loop just waits a frame.
                        if (CommonPlatformUtils.PlatformHasMarketplace()) {
						    Common_DriverSelectionReturn return_value = new Common_DriverSelectionReturn(HandlerAction.HA_ACCEPT);
						    return_value.selection = Common_DriverSelectionReturn.ReturnValue.STORE;

                            SetReturnValue(return_value);
						    should_exit = true;
                        } else {
                            yield return null;
                        }
					}
					else
					{
						Common_DriverSelectionReturn return_value = new Common_DriverSelectionReturn(HandlerAction.HA_ACCEPT);
						return_value.selection = Common_DriverSelectionReturn.ReturnValue.FORWARD;

						SetReturnValue(return_value);
						// The selection is stored only on this unlocked-accept path; store, cancel
						// and exit leave the game state's selected drivers unchanged.
						GSProxy.gameState.GetSelectedDrivers().Set(m_player_idx, m_screen.GetValue<IPersona>("GetSelectedPayload").id, m_screen.GetValue<CarAppearanceId>("GetSelectedCarAppearance"));
						should_exit = true;
					}
				}
				else if (m_input_state.CANCEL_BTN)
				{
					SetReturnValue(new Common_DriverSelectionReturn(HandlerAction.HA_BACK_ALT));
					should_exit = true;
                    clear_out_extra_player();
				}
				else if (m_input_state.UP)
				{
					yield return m_screen.DoAction("SelectUp");
				}
				else if (m_input_state.DOWN)
				{
					yield return m_screen.DoAction("SelectDown");
				}
				else if (m_input_state.ALT1_BTN)
				{
                    yield return null;
				}
				else
				{
					yield return null;
				}
			}
            // Focus goes back to player 0 whichever way the loop ended.
            MachUIWindowManager.SetFocusPlayer(0);
		}

		public override Common_DriverSelectionReturn GetExitValue()
		{
			return new Common_DriverSelectionReturn(HandlerAction.HA_EXIT);
		}
	}
}
