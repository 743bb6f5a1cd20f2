/*
 * Runs the garage paint-kit screen. Each constructor prepares a saved paint kit definition: the
 * dealership one reads player state for the chassis, and the persona one reads the persona's JSON
 * file or falls back to a default. mach_transition_on runs get_screen_ready under a loading
 * screen, which sets the camera mode, enables the TextureBuilder paint kit and loads the
 * definition into the screen. mach_update is a per-frame coroutine that dispatches input by
 * PaintKitState to named screen actions and flags the live car texture for refresh; when the user
 * leaves, exit_screen fills a Common_PaintKitReturn. mach_transition_off disables the paint kit
 * and can restore the garage camera. Saves go through SavePaintKit, a PAINTKIT snapshot and, when
 * should_save allows it, MemCardSystem.Save.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DORNEMEX.UI.Screens;
using DORNEMEX.UI.Screens.Popups;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.Screens.Common_LoadingAssets;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Attach;
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.Utility.MemCard;

namespace DORNEMEX.UI.Screens.Common_PaintKit
{
  using TextureBuilder = DORNEMEX.UI.TextureBuilder.TextureBuilder;

  /// <summary>
  /// Bundle passed as the single argument of the screen's "LoadPaintKit" action, carrying chassis,
  /// make, sponsor indices, the saved definition and the persona together.
  /// </summary>
  public struct CommonPaintKitParams
  {
    public ChassisId chassis;
    public ManufacturerId manufacturer;
    /// <summary>
    /// The handler treats a negative first element as non-career: get_screen_ready then enables the
    /// paint kit in Singleplayer mode.
    /// </summary>
    public int[] sponsor_idxs;
    public TextureBuilder.PaintKitDefinition pkd;
    /// <summary>
    /// Null when the handler was built by the dealership constructor.
    /// </summary>
    public PersonaId persona_id;

    public CommonPaintKitParams(ChassisId _chassis, ManufacturerId _mfr, int[] sponsor_idx_values,
        TextureBuilder.PaintKitDefinition paint_kit_def, PersonaId pId)
    {
      chassis = _chassis;
      manufacturer = _mfr;
      sponsor_idxs = sponsor_idx_values;
      pkd = paint_kit_def;
      persona_id = pId;
    }
  } // CommonPaintKitParams

  public class Common_PaintKitHandler : AMachScreenHandler<Common_PaintKitReturn>
  {
    /// <summary>
    /// Selects which branch of mach_update reads input. MAIN_MODE moves through options; the other
    /// states each drive one editor and go back to MAIN_MODE when their accept or cancel path
    /// reports it is done.
    /// </summary>
    public enum PaintKitState
    {
      MAIN_MODE,
      PICK_COLOR,
      PICK_DECAL,
      CHANGE_SERIES_AND_MAKE
    }
    /// <summary>
    /// Neither constructor assigns this, so it starts at MAIN_MODE, the enum's default value.
    /// </summary>
    private PaintKitState m_state;

    // Probably should get these through a better channel
    private PersonaId m_saved_persona_id;
    /// <summary>
    /// Handed to the screen by LoadPaintKit; in the persona constructor it also supplies the
    /// chassis and make.
    /// </summary>
    private TextureBuilder.PaintKitDefinition m_saved_paint_kit_def;

    private ChassisId m_chassis_id;
    private ManufacturerId m_mfr_id;
    /// <summary>
    /// -1 together with the { -1 } index array below means no sponsor set; the pair is passed to
    /// SetDecalMask when a decal needs a mask.
    /// </summary>
    private int m_sponsor_set = -1;
    private int[] m_sponsor_idxs = new int[] { -1 };
    /// <summary>
    /// Last "Paint Scheme" payload seen by show_appropriate_options, so pinstripe colours are shown
    /// or hidden only when it changes; since it starts at -1, a first payload of -1 triggers no
    /// HidePinstripeColors call.
    /// </summary>
    private int last_known_pinstripe_mode = -1;

    /// <summary>
    /// When false, changes_have_been_made reports true even if the screen saw no edits, so backing
    /// out or switching vehicles prompts to save.
    /// </summary>
    private bool m_make_matches_saved_make = true;
    /// <summary>
    /// Read by mach_transition_off to decide whether the garage coordinator leaves the paint-kit
    /// camera mode.
    /// </summary>
    private bool m_put_garage_view_back_on_exit = true;

    /// <summary>
    /// Chooses "career" or "non-career" in the copy prompt and is passed to the screen's
    /// GetScreenReady.
    /// </summary>
    private bool m_is_in_career_mode;
    /// <summary>
    /// When true, MAIN_MODE backs out on ALT1 instead of CANCEL, and determine_button_prompts shows
    /// the career alt1 prompt in place of the cancel prompt.
    /// </summary>
    private bool m_use_x_button_to_back_out;

    /// <summary>
    /// Maximum length handed to the platform keyboard for car number entry.
    /// </summary>
    private const int CAR_NUMBER_SIZE_LIMIT = 3;

    /// <summary>
    /// NOTE: Called from the Dealership screen
    /// </summary>
    /// <param name="chassis_id"></param>
    /// <param name="mfr_id"></param>
    /// <param name="sponsor_idxs">A first index of -1 indicates that this is a custom car/Sandbox mode</param>
    public Common_PaintKitHandler(ChassisId chassis_id, ManufacturerId mfr_id, int sponsor_set, int[] sponsor_idxs,
        bool make_matches_saved_make, bool put_garage_view_back_on_exit, bool use_x_to_back_out)
      : base(typeof(Common_PaintKit).ToString(), HandlerAction.HA_PRESENT)
    {
      // sponsor_idxs must contain at least one element; a non-negative first index marks career
      // mode.
      m_is_in_career_mode = sponsor_idxs[0] >= 0;
      m_use_x_button_to_back_out = use_x_to_back_out;

      m_chassis_id = chassis_id;
      m_mfr_id = mfr_id;
      m_sponsor_set = sponsor_set;
      m_sponsor_idxs = sponsor_idxs;

      m_make_matches_saved_make = make_matches_saved_make;
      m_put_garage_view_back_on_exit = put_garage_view_back_on_exit;

      // The saved definition is looked up by chassis; the persona stays null, so LoadPaintKit
      // receives no persona.
      m_saved_paint_kit_def = GSProxy.playerState.GetPaintKitDefinition(m_chassis_id);

      m_saved_persona_id = null;
    } // Common_PaintKitHandler

    /// <summary>
    /// Opens the paint kit for a persona outside career mode, using no sponsor set and the
    /// persona's own saved definition.
    /// </summary>
    public Common_PaintKitHandler(PersonaId persona_id, bool put_garage_view_back_on_exit)
      : base(typeof(Common_PaintKit).ToString(), HandlerAction.HA_PRESENT)
    {
      m_saved_persona_id = persona_id;
      m_use_x_button_to_back_out = false;

      // The current league's chassis is used only to deserialize the persona file or to build the
      // fallback definition.
      LeagueId personaLeagueId = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
      ChassisId personaLeagueChassisId = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(personaLeagueId).chassisInfo.id;

      string persona_pk_def_filepath = BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.GetPersonaPaintKitDefPath(m_saved_persona_id);
      // A missing file falls back to the default definition for the league chassis.
      if (File.Exists(persona_pk_def_filepath))
      {
        var json = Encoding.UTF8.GetString(File.ReadAllBytes(persona_pk_def_filepath));
        m_saved_paint_kit_def = TextureBuilder.PaintKitDefinition.DeserializeFromJSON(json, personaLeagueChassisId);
      }
      else
      {
        m_saved_paint_kit_def = TextureBuilder.PaintKitDefinition.MakeDefault(personaLeagueChassisId);
      }
      // Whatever number the file holds, the car number is replaced with the persona's number from
      // its league record.
      m_saved_paint_kit_def.car_number = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetPersonaFromAnyLeagueByPersonaId(m_saved_persona_id).carNumberString;

      // Chassis and make come from the loaded definition. The league chassis is only used to
      // deserialize it or to pick the fallback.
      m_chassis_id = m_saved_paint_kit_def.chassis;
      m_mfr_id = m_saved_paint_kit_def.manufacturer;
      // Same no-sponsor values as the field initialisers, so get_screen_ready picks Singleplayer
      // mode.
      m_sponsor_set = -1;
      m_sponsor_idxs = new int[] { -1 };

      m_make_matches_saved_make = true;
      m_put_garage_view_back_on_exit = put_garage_view_back_on_exit;

      m_is_in_career_mode = false;
    } // Common_PaintKitHandler

    /// <summary>
    /// Coroutine run under the loading screen. The camera mode and the TextureBuilder paint kit are
    /// set up before the screen loads the definition. show_appropriate_options runs both after
    /// loading and after StartMenu, so prompts and pinstripe state match the selection the menu
    /// leaves before SelectTopSelectable.
    /// </summary>
    IEnumerator get_screen_ready()
    {
      yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.PAINTKIT);

      // The first sponsor index picks the mode: a negative value gives Singleplayer, anything else
      // gives CareerSinglePlayer.
      yield return BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.EnablePaintKit(m_chassis_id, m_mfr_id,
          m_sponsor_idxs[0] < 0 ? TextureBuilder.PaintkitMode.Singleplayer : TextureBuilder.PaintkitMode.CareerSinglePlayer);

      m_screen.DoImmediateAction("GetScreenReady", m_is_in_career_mode);
      yield return m_screen.DoAction("LoadPaintKit", new CommonPaintKitParams(m_chassis_id, m_mfr_id, m_sponsor_idxs, m_saved_paint_kit_def, m_saved_persona_id));

      show_appropriate_options();

      // Rotate the car the correct way
      UICar.GetMovement().SetCarRotation(143.0f, immediate: true); // 180.0f garage default

      m_screen.DoImmediateAction("StartMenu");

      show_appropriate_options();
      m_screen.DoImmediateAction("SelectTopSelectable");
      determine_button_prompts(m_state);
      yield break;
    } // get_screen_ready

    protected override IEnumerator mach_transition_on()
    {
      // The loading handler is given the get_screen_ready coroutine; once DoScreen returns, the
      // paint kit is loaded.
      Common_LoadingAssetsHandler loading_handler = new Common_LoadingAssetsHandler(get_screen_ready());
      yield return MachUIWindowManager.DoScreen(loading_handler);

      // When career progress exists, the freshly loaded kit is saved and snapshotted at once; the
      // memory card write is skipped during postseason.
      if (GSProxy.gameState.GetCareerProgress() != null)
      {
        m_screen.DoImmediateAction("SavePaintKit");
        yield return take_snapshot();

        if (this.should_save())
        {
          yield return MemCardSystem.Save();
        }
      }

      // Pops every outstanding load on the indicator before the base transition plays.
      Globals.LoadingIndicator.PopAllLoad();

      yield return base.mach_transition_on();
    } // mach_transition_on

    protected override IEnumerator mach_transition_off()
    {
      // The base transition finishes first; the paint kit is torn down only after that.
      yield return base.mach_transition_off();

      // remove the rest of the paint kit related logic
      yield return BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.DisablePaintKit();

      if (m_put_garage_view_back_on_exit)
      {
        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
      }

      // Drops any zoom the user applied through UserZoom in mach_update.
      UICar.GetMovement().RemoveUsersCustomZoom();
    } //mach_transition_off

    /// <summary>
    /// True if the screen reports edits, or if the handler was opened with a make that differs from
    /// the saved one.
    /// </summary>
    private bool changes_have_been_made()
    {
      return m_screen.GetValue<bool>("HaveMadeChanges") || !m_make_matches_saved_make;
    }

    /// <summary>
    /// Called after SavePaintKit at each save point, so the snapshot shows the saved scheme.
    /// </summary>
    private IEnumerator take_snapshot()
    {
      UIGarageScene grgScene = UIGarage.GetGarageUIScript();
      yield return grgScene.TakeSnapshot(UIGarageScene.SNAPSHOT_STYLE.PAINTKIT);
    }

    /// <summary>
    /// Set by any input that alters the paint. The next loop iteration copies the render texture
    /// into the live texture once and clears the flag, so the car updates one frame after the
    /// change.
    /// </summary>
    bool m_update_car_on_next_update = false;

    /// <summary>
    /// Returns at the first numeral found; char.IsNumber also accepts non-ASCII numerals. "7A"
    /// gives true, "AB" and "" give false.
    /// </summary>
    bool string_contains_number(string input_string)
    {
      foreach (char c in input_string)
      {
        if (char.IsNumber(c))
          return true;
      }

      return false;
    } // string_contains_number

    /// <summary>
    /// One letter allowed; the error text in mach_update states the same limit.
    /// </summary>
    static int get_max_allowed_letters_in_car_number()
    {
      return 1;
    } // get_max_allowed_letters_in_car_number

    /// <summary>
    /// Counts char.IsLetter matches: "1AB" has 2 letters, more than 1, so it is rejected; "12A" has
    /// 1 and passes.
    /// </summary>
    bool string_contains_to_many_letters(string input_string)
    {
      int letter_count = 0;
      foreach (char c in input_string)
      {
        if (char.IsLetter(c))
          letter_count++;
      }

      return letter_count > get_max_allowed_letters_in_car_number();
    } // string_contains_to_many_letters

    /// <summary>
    /// Each frame reads controller 0 and applies any pending live-texture copy. It then handles at
    /// most one button for the current state through the else-if chain, applies analog rotate and
    /// zoom, clears input and yields. The loop ends when an exit_screen call sets should_exit, and
    /// the camera is reset afterwards.
    /// </summary>
    protected override IEnumerator mach_update()
    {
      bool should_exit = false;


      while (!should_exit)
      {
        // Only the analog sticks are read from these controls; buttons come from m_input_state.
        IPlayerControls pc = InputSys.Global().GetPlayerControls(0);
        IGameControllerState state = pc.GetGameControllerState();

        if (m_update_car_on_next_update)
        {
          BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.CopyRenderTextureToLiveTexture();

          m_update_car_on_next_update = false;
        } // if we are set to update the live texture

        if (this.m_state == PaintKitState.MAIN_MODE)
        {
          // Refreshed every main-mode frame, so the series text follows the selection; the bumper
          // branches hide it temporarily.
          m_screen.DoImmediateAction("ShowSeriesSelectText", m_screen.GetValue<bool>("DoesCurrentSelectionHaveSeriesMakeSelect"));
          // Accept opens the editor for the first capability the selection reports, in this order:
          // series/make select, colour swatch, sprite selector, text entry.
          if (m_input_state.ACCEPT_BTN)
          {
            if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveSeriesMakeSelect"))
            {
              ClearInput();

              yield return m_screen.DoAction("ChangeSeriesAndMake");
              m_state = PaintKitState.CHANGE_SERIES_AND_MAKE;
              determine_button_prompts(m_state);
            }
            else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveColorSwatch"))
            {
              ClearInput();

              yield return m_screen.DoAction("ModifyPaintColor");
              m_state = PaintKitState.PICK_COLOR;
              determine_button_prompts(m_state);
              set_camera_wanted();
            }
            else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveSpriteSelector"))
            {
              // The mask is applied from the sponsor set and indices before the decal picker
              // opens; both PICK_DECAL exits clear it again.
              if (m_screen.GetValue<bool>("DecalNeedsMask"))
              {
                BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.SetDecalMask(m_sponsor_set, m_sponsor_idxs);
              }
              yield return m_screen.DoAction("ModifyDecal");
              m_state = PaintKitState.PICK_DECAL;
              determine_button_prompts(m_state);
              set_camera_wanted();
            }
            else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveTextEntry"))
            {
              play_sound(HandlerAction.HA_ACCEPT);

              string result = null;
              // Restored when the keyboard is canceled, so cancelling keeps the previous number.
              var old_name = m_screen.GetValue<string>("GetCarNumberText");

              var screen_darkener = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>();
              // The darkener stays up for the whole entry loop and is popped under the same key
              // afterwards.
              screen_darkener.PushDarkener("SAFETY_DARKENER", false);

              // The keyboard reopens until a valid number is accepted or the entry is canceled;
              // any other exit state also reopens it. For example, "" fails as empty, "AB" has no
              // numeral, "1AB" has too many letters, and "7A" is accepted after the popup-free
              // check.
              while (true)
              {
                var keyboard = PlatformProxy.platformUserFeatures.GetKeyboard();
                yield return keyboard.ShowKeyboard("Car Number Entry", "Please enter car number", CAR_NUMBER_SIZE_LIMIT);
                if (keyboard.GetLastResult().exit_state == PlatformKeyboardExitState.ACCEPTED)
                {
                  result = keyboard.GetLastResult().text;
                  string number_limit_error = null;
                  if (string.IsNullOrEmpty(result))
                    number_limit_error = "The car number cannot be empty.";
                  else if (!string_contains_number(result))
                    number_limit_error = "The car number must contain at least one numeral.";
                  else if (string_contains_to_many_letters(result))
                    number_limit_error = "The car number may contain no more than one letter.";
                  else
                    break;

                  var validationMsg = string.Format("{0}\n{1}", number_limit_error, "Please enter a valid car number.");
                  BasicPopupHandler invalid_number_popup = new BasicPopupHandler(HandlerAction.HA_ERROR, "Invalid Car Number",
                    validationMsg, "Continue", "", "", true);
                  yield return MachUIWindowManager.DoScreen(invalid_number_popup);
                }
                else if (keyboard.GetLastResult().exit_state == PlatformKeyboardExitState.CANCELED)
                {
                  result = old_name;
                  break;
                }
              }

              // Angle brackets, slashes and double quotes are stripped after validation, so "1/"
              // is stored as "1"; a restored old number is filtered too.
              if (!string.IsNullOrEmpty(result))
              {
                result = result.Replace("<", "");
                result = result.Replace(">", "");
                result = result.Replace("/", "");
                result = result.Replace("\"", "");
              }

              screen_darkener.PopDarkener("SAFETY_DARKENER");

              // ForceCarUpdate redraws the render texture, and the flag copies it onto the live
              // car next iteration.
              m_screen.DoImmediateAction("SetCarNumberText", result);
              m_screen.DoImmediateAction("ForceCarUpdate");
              m_update_car_on_next_update = true;
            }
          }
          else if (m_input_state.ALT2_BTN)
          {
            // ALT2 offers to copy the current scheme to the player's other vehicles.
            string alert_text = "Copy this paint scheme to your other " +
              (m_is_in_career_mode ? "career" : "non-career") + " vehicles?";

            BasicPopupHandler request_for_pop = new BasicPopupHandler(HandlerAction.HA_BACK,
              "Copy Paint Scheme", alert_text, "Copy to vehicles", "Cancel", true);

            yield return MachUIWindowManager.DoScreen(request_for_pop);

            if (request_for_pop.GetReturnValue().Accepted())
            {
              // The scheme is saved first so the copy uses it. Clearing the change flag afterwards
              // keeps a later back-out from asking to save again.
              m_screen.DoImmediateAction("SavePaintKit");
              m_screen.DoImmediateAction("SavePaintKitToAllSeries");
              m_screen.DoImmediateAction("ClearChangesHaveBeenMade");
              yield return take_snapshot();
              yield return MemCardSystem.Save();

              AwardManager.NotifyAwardCompleted(AwardType.CUSTOM_CAR_CREATED);
            }
            else
            {
              request_for_pop.GetReturnValue().Canceled();
            }
          }
          else if ((!m_use_x_button_to_back_out && m_input_state.CANCEL_BTN) ||
            (m_use_x_button_to_back_out && m_input_state.ALT1_BTN))
          {
            // With changes, the popup's accept saves and exits as EXIT_AND_SAVED, an answer that
            // is neither accept nor cancel exits as EXIT without saving, and cancel stays on the
            // screen. Without changes, the screen exits at once with HA_BACK.
            if (changes_have_been_made())
            {
              BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT);
              yield return MachUIWindowManager.DoScreen(popup);

              if (popup.GetReturnValue().Accepted())
              {
                m_screen.DoImmediateAction("SavePaintKit");
                yield return take_snapshot();

                var competitor = GSProxy.gameState.GetCareerCompany();
                if (this.should_save())
                {
                  yield return MemCardSystem.Save();
                }
                AwardManager.NotifyAwardCompleted(AwardType.CUSTOM_CAR_CREATED);
                should_exit = this.exit_screen(HandlerAction.HA_CONFIRM, Common_PaintKitReturn.ReturnValue.EXIT_AND_SAVED);
              }
              else if (!popup.GetReturnValue().Canceled())
              {
                should_exit = this.exit_screen(HandlerAction.HA_CONFIRM, Common_PaintKitReturn.ReturnValue.EXIT);
              }
            }
            else
            {
              should_exit = this.exit_screen(HandlerAction.HA_BACK, Common_PaintKitReturn.ReturnValue.EXIT_AND_SAVED);
            }
          }
          else if (m_input_state.UP)
          {
            m_screen.DoImmediateAction("SelectUp");
            show_appropriate_options();
            set_camera_wanted();
          }
          else if (m_input_state.DOWN)
          {
            m_screen.DoImmediateAction("SelectDown");
            show_appropriate_options();
            set_camera_wanted();
          }
          else if (m_input_state.RIGHT)
          {
            // Left and right change the selected option's value, so the car texture is refreshed
            // next frame.
            yield return m_screen.DoAction("SelectRight");
            show_appropriate_options();
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.LEFT)
          {
            yield return m_screen.DoAction("SelectLeft");
            show_appropriate_options();
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.RIGHT_BUMPER)
          {
            // This is a bit of a hack - the cancel for the series
            // select pops up the OK / Don't save changes menu,
            // but it needs the series select prompt to be gone. The
            // series select text is normally hidden (null) when the current
            // option is hovering over it, so we force it to be gone now and
            // then tell the bumpers to re-prompt us to see if we should show it
            // again
            m_screen.DoImmediateAction("ShowSeriesSelectText", false);
            // show_appropriate_options is passed as the callback so the series text and prompts
            // are re-evaluated after the bumper action.
            m_screen.DoImmediateAction("RightBumper", new Action(show_appropriate_options));
            yield return null; // allow 1 frame for the UI to update
            yield return null; // allow another frame for the UI to update
            set_camera_wanted();
          }
          else if (m_input_state.LEFT_BUMPER)
          {
            // [Read above for an explanation]
            m_screen.DoImmediateAction("ShowSeriesSelectText", false);
            m_screen.DoImmediateAction("LeftBumper", new Action(show_appropriate_options));
            yield return null; // allow 1 frame for the UI to update
            yield return null; // allow another frame for the UI to update
            set_camera_wanted();
          }
        }
        else if (this.m_state == PaintKitState.PICK_COLOR)
        {
          if (m_input_state.ACCEPT_BTN)
          {
            ClearInput();
            // Both accept and back stay in PICK_COLOR until the screen reports PickColorDone; the
            // colour is pushed to the car on every press.
            yield return m_screen.DoAction("PickColorAcceptButton");
            m_screen.DoImmediateAction("PickColorUpdateColor");
            m_update_car_on_next_update = true;

            if (m_screen.GetValue<bool>("PickColorDone"))
            {
              m_state = PaintKitState.MAIN_MODE;
              determine_button_prompts(m_state);
            }
          }
          else if (m_input_state.CANCEL_BTN)
          {
            ClearInput();
            yield return m_screen.DoAction("PickColorBackButton");
            m_screen.DoImmediateAction("PickColorUpdateColor");
            show_appropriate_options();
            m_update_car_on_next_update = true;

            if (m_screen.GetValue<bool>("PickColorDone"))
            {
              m_state = PaintKitState.MAIN_MODE;
              determine_button_prompts(m_state);
            }
          }
          else if (m_input_state.UP)
          {
            // Up and down adjust the colour and apply it immediately.
            m_screen.DoImmediateAction("PickColorUp");
            m_screen.DoImmediateAction("PickColorUpdateColor");
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.DOWN)
          {
            m_screen.DoImmediateAction("PickColorDown");
            m_screen.DoImmediateAction("PickColorUpdateColor");
            m_update_car_on_next_update = true;
          }
        }
        else if (this.m_state == PaintKitState.PICK_DECAL)
        {
          if (m_input_state.ACCEPT_BTN)
          {
            ClearInput();

            // Accept returns to MAIN_MODE unconditionally, and the mask is cleared only when the
            // decal uses one.
            yield return m_screen.DoAction("AcceptDecalSelect");
            if (m_screen.GetValue<bool>("DecalNeedsMask"))
            {
              BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.ClearDecalMask();
            }
            show_appropriate_options();
            m_state = PaintKitState.MAIN_MODE;
            determine_button_prompts(m_state);
          }
          else if (m_input_state.CANCEL_BTN)
          {
            ClearInput();
            // Cancel also refreshes the car texture, unlike accept.
            yield return m_screen.DoAction("CancelDecalSelect");
            if (m_screen.GetValue<bool>("DecalNeedsMask"))
            {
              BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.ClearDecalMask();
            }
            show_appropriate_options();
            m_state = PaintKitState.MAIN_MODE;
            determine_button_prompts(m_state);

            m_update_car_on_next_update = true;
          }
          else if (m_input_state.UP)
          {
            m_screen.DoImmediateAction("PickDecalUp");
            // Every decal change is written to its slot immediately.
            m_screen.DoImmediateAction("SaveDecalSlot");
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.DOWN)
          {
            m_screen.DoImmediateAction("PickDecalDown");
            m_screen.DoImmediateAction("SaveDecalSlot");
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.ALT1_BTN)
          {
            m_screen.DoImmediateAction("SwitchDecalStyle");
            m_screen.DoImmediateAction("SaveDecalSlot");
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.RIGHT_BUMPER)
          {
            // Set switching does nothing when only one decal set exists.
            if (BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.GetTotalDecalSets() > 1)
            {
              m_screen.DoImmediateAction("NextDecalSet");
            }
          }
          else if (m_input_state.LEFT_BUMPER)
          {
            if (BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance.GetTotalDecalSets() > 1)
            {
              m_screen.DoImmediateAction("PrevDecalSet");
            }
          }
        }
        else if (m_state == PaintKitState.CHANGE_SERIES_AND_MAKE)
        {
          if (m_input_state.ACCEPT_BTN)
          {
            ClearInput();
            yield return m_screen.DoAction("AcceptSeriesSelect");

            // Only acts once the screen reports the series select is done; the chosen chassis
            // comes from the screen.
            if (m_screen.GetValue<bool>("SeriesSelectDone"))
            {
              var data = m_screen.GetValue<ChassisId>("GetSelectedChassis");
              var infoForSelectedChassis = ChassisManager.GetChassisInfo(data);

              var displayName = infoForSelectedChassis.displayName;

              string alert_text = "Ready to switch to your " + displayName + " vehicle?";

              // With changes, the popup offers Save, Don't Save and Cancel; without changes,
              // Accept and Cancel.
              if (changes_have_been_made())
              {
                alert_text = "Would like to save your changes before switching to your " + displayName + " vehicle?";
              }

              if (changes_have_been_made())
              {
                BasicPopupHandler request_for_pop = new BasicPopupHandler(HandlerAction.HA_BACK,
                  "Switch Vehicle", alert_text, "Save", "Don't Save", "Cancel");
                yield return MachUIWindowManager.DoScreen(request_for_pop);
                if (request_for_pop.GetReturnValue().Accepted())
                {
                  // Hard ++ the loading indicator since the garage isn't using it as it changes cars
                  // This loading indicator will be turned off by the expense info screen that follows (once it's done loading)
                  Globals.LoadingIndicator.PushLoad("SwitchingMakeOrModel");
                  m_trans_off_waits_for_next_screen = false;
                  m_screen.SetSkipTransitionOff(true);
                  m_screen.DoImmediateAction("SavePaintKit");
                  yield return take_snapshot();
                  if (this.should_save())
                  {
                    yield return MemCardSystem.Save();
                  }
                  AwardManager.NotifyAwardCompleted(AwardType.CUSTOM_CAR_CREATED);
                  // exit_screen reads the selected chassis and manufacturer from the screen for
                  // the caller.
                  should_exit = this.exit_screen(HandlerAction.HA_CONFIRM, Common_PaintKitReturn.ReturnValue.SWITCH_SERIES_AND_MAKE);
                }
                else if (request_for_pop.GetReturnValue().Canceled())
                {
                  // Cancel goes back to series select and stays in CHANGE_SERIES_AND_MAKE.
                  m_screen.DoImmediateAction("SeriesSelectResume");
                }
                else
                {
                  // Hard ++ the loading indicator since the garage isn't using it as it changes cars
                  // This loading indicator will be turned off by the expense info screen that follows (once it's done loading)
                  Globals.LoadingIndicator.PushLoad("SwitchingMakeOrModel");
                  m_screen.SetSkipTransitionOff(true);
                  should_exit = this.exit_screen(HandlerAction.HA_CONFIRM, Common_PaintKitReturn.ReturnValue.SWITCH_SERIES_AND_MAKE);
                }
              }
              else
              {
                BasicPopupHandler request_for_pop = new BasicPopupHandler(HandlerAction.HA_BACK,
                  "Switch Vehicle", alert_text, "Accept", "Cancel", true);
                yield return MachUIWindowManager.DoScreen(request_for_pop);

                if (request_for_pop.GetReturnValue().Accepted())
                {
                  // Hard ++ the loading indicator since the garage isn't using it as it changes cars
                  // This loading indicator will be turned off by the expense info screen that follows (once it's done loading)
                  Globals.LoadingIndicator.PushLoad("SwitchingMakeOrModel");
                  m_screen.SetSkipTransitionOff(true);
                  should_exit = this.exit_screen(HandlerAction.HA_CONFIRM, Common_PaintKitReturn.ReturnValue.SWITCH_SERIES_AND_MAKE);
                }
                else
                {
                  m_screen.DoImmediateAction("SeriesSelectResume");
                }
              }
            }
          }
          else if (m_input_state.CANCEL_BTN)
          {
            ClearInput();
            yield return m_screen.DoAction("CancelSeriesSelect");
            // Cancel returns to MAIN_MODE only after the screen reports the select is done.
            if (m_screen.GetValue<bool>("SeriesSelectDone"))
            {
              show_appropriate_options();
              m_state = PaintKitState.MAIN_MODE;
              determine_button_prompts(m_state);

              m_update_car_on_next_update = true;
            }
          }
          else if (m_input_state.UP)
          {
            m_screen.DoImmediateAction("ChangeSeriesUp");
            m_update_car_on_next_update = true;
          }
          else if (m_input_state.DOWN)
          {
            m_screen.DoImmediateAction("ChangeSeriesDown");
            m_update_car_on_next_update = true;
          }
        }

        // Stick deflection under 0.3 either way is ignored. Past it, the value goes through
        // DORNEMEXMath.Map with 0.3..1.0 and 0.0..1.0 bounds (mirrored for negatives) and is
        // multiplied by frame time, so speed does not depend on frame rate.
        float rotation = state.GetAnalog(GameAnalogControlType.UI_ROTATE_LEFT_RIGHT);
        if (Mathf.Abs(rotation) > 0.3f)
        {
          float remapped = rotation >= 0.0f ? DORNEMEXMath.Map(0.3f, 1.0f, 0.0f, 1.0f, rotation) :
                                              DORNEMEXMath.Map(-0.3f, -1.0f, 0.0f, -1.0f, rotation);

          UICar.GetMovement().UserRotate(remapped * Time.deltaTime * -100.0f);
        }

        float zoom = state.GetAnalog(GameAnalogControlType.UI_ZOOM_IN_OUT);
        if (Mathf.Abs(zoom) > 0.3f)
        {
          float remapped = zoom >= 0.0f ? DORNEMEXMath.Map(0.3f, 1.0f, 0.0f, 1.0f, zoom) :
                                              DORNEMEXMath.Map(-0.3f, -1.0f, 0.0f, -1.0f, zoom);

          // Zoom uses the same dead zone and remap as rotation, with a factor of 3.
          UICar.GetMovement().UserZoom(remapped * Time.deltaTime * 3.0f);
        }

        ClearInput();
        yield return null;
      } // while

      // Runs once after the loop: stops the car texture copying and returns the camera to its
      // original rotation and position.
      m_screen.DoImmediateAction("DontCopyCarTextureAnymore");
      UICar.GetMovement().SetCameraRotation(Vector3.zero, false); // returns the camera to its original position
      UICar.GetMovement().SetCameraPosition(Vector3.zero, false);
    } // mach_update

    /// <summary>
    /// Toggles the four button prompts for a state. MAIN_MODE shows copy (Alt2) and either cancel
    /// or career alt1; PICK_DECAL shows the decal alt1 matching its ALT1 style switch; colour and
    /// series states show only cancel.
    /// </summary>
    private void determine_button_prompts(PaintKitState given_state)
    {
      switch (given_state)
      {
        case PaintKitState.MAIN_MODE:
          m_screen.DoImmediateAction("ShowCancelButton", !m_use_x_button_to_back_out);
          m_screen.DoImmediateAction("ShowCareerAlt1Button", m_use_x_button_to_back_out);
          m_screen.DoImmediateAction("ShowDecalAlt1Button", false);
          m_screen.DoImmediateAction("ShowAlt2Button", true);
          break;
        case PaintKitState.PICK_DECAL:
          m_screen.DoImmediateAction("ShowDecalAlt1Button", true);
          m_screen.DoImmediateAction("ShowCancelButton", true);
          m_screen.DoImmediateAction("ShowCareerAlt1Button", false);
          m_screen.DoImmediateAction("ShowAlt2Button", false);
          break;
        case PaintKitState.PICK_COLOR:
        case PaintKitState.CHANGE_SERIES_AND_MAKE:
          m_screen.DoImmediateAction("ShowCancelButton", true);
          m_screen.DoImmediateAction("ShowCareerAlt1Button", false);
          m_screen.DoImmediateAction("ShowDecalAlt1Button", false);
          m_screen.DoImmediateAction("ShowAlt2Button", false);
          break;
        default:
          break;
      }
    } //determine_button_prompts

    /// <summary>
    /// Carries HA_EXIT with the default selection (EXIT) and no chassis or manufacturer.
    /// </summary>
    public override Common_PaintKitReturn GetExitValue()
    {
      return new Common_PaintKitReturn(HandlerAction.HA_EXIT);
    } //GetExitValue

    //Common PaintKit wraps up everything it needs to do before it returns.
    //Whether it's SwitchSeriesAndMake or not.
    private bool exit_screen(HandlerAction action_to_exit, Common_PaintKitReturn.ReturnValue return_value)
    {
      Common_PaintKitReturn ret = new Common_PaintKitReturn(action_to_exit);

      ret.selection = return_value;

      if (return_value == Common_PaintKitReturn.ReturnValue.SWITCH_SERIES_AND_MAKE)
      {
        ret.chassis_selected = m_screen.GetValue<ChassisId>("GetSelectedChassis");
        ret.mfr_selected = m_screen.GetValue<ManufacturerInfo>("GetSelectedManufacturer").id;
      }
      else
      {
        ret.chassis_selected = null;
        ret.mfr_selected = null;
      }

      this.SetReturnValue(ret);

      if (ret.selection == Common_PaintKitReturn.ReturnValue.SWITCH_SERIES_AND_MAKE)
      {
        m_screen.SetSkipTransitionOff(true);
        m_should_block_on_transtion_off = false;
      }

      m_trans_off_waits_for_next_screen = false;
      return true;
    } // exit_screen

    /// <summary>
    /// Career is detected by the presence of career progress, the same test mach_transition_on
    /// uses.
    /// </summary>
    static bool is_in_career()
    {
      return GSProxy.gameState.GetCareerProgress() != null;
    } // is_in_career

    /// <summary>
    /// Saving is allowed when there is no career company, or when the company is not in the
    /// postseason.
    /// </summary>
    private bool should_save()
    {
      var competitor = GSProxy.gameState.GetCareerCompany();
      return competitor == null || !competitor.IsInPostseason();
    }

    private void set_camera_wanted()
    {
      m_screen.DoImmediateAction("UpdateCarCam");
    }

    /// <summary>
    /// Refreshes the decal mode display. It toggles pinstripe colours only when the "Paint Scheme"
    /// payload changes, hiding them for -1. It also sets the accept prompt using the same priority
    /// as the accept branch in mach_update; text entry and other selections get an empty prompt.
    /// </summary>
    private void show_appropriate_options()
    {
      m_screen.DoImmediateAction("ShowDecalMode");
      int current_set_id = m_screen.GetValue<string, int>("GetPayloadById", "Paint Scheme");
      if (current_set_id != last_known_pinstripe_mode)
      {
        if (current_set_id == -1)
        {
          m_screen.DoImmediateAction("HidePinstripeColors");
        }
        else
        {
          m_screen.DoImmediateAction("ShowPinstripeColors");
        }
        last_known_pinstripe_mode = current_set_id;
      }
      if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveSeriesMakeSelect"))
      {
        m_screen.DoImmediateAction("SetAButtonPrompt", "Set Series");
      }
      else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveColorSwatch"))
      {
        m_screen.DoImmediateAction("SetAButtonPrompt", "Set Color");
      }
      else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveSpriteSelector"))
      {
        m_screen.DoImmediateAction("SetAButtonPrompt", "Set Decal");
      }
      else
      {
        m_screen.DoImmediateAction("SetAButtonPrompt", string.Empty);
      }
    } // show_appropriate_options
  } // Common_PaintKitHandler
} // DORNEMEX.UI.Screens.Common_PaintKit
