/*
 * Runs the character creator screen. It sets up the garage camera, the lighting and an editable
 * character model, fills the screen's option list from preset files and saved outfit data, and
 * then runs a per-frame loop that turns controller input into screen actions, camera zoom and
 * model rotation. The screen object (m_screen) holds the option values and the live outfit
 * definition. After option changes the handler copies that live definition into m_character_state
 * and pushes it to m_character_edit_instance. Input goes through a three-state machine: main list,
 * color picker and decal picker. Leaving can save to career state, a persona outfit file or the
 * memory card, take a snapshot, and restore the default character display, shadows and garage
 * lighting.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using DORNEMEX.Types;
using System.Collections;
using DORNEMEX.Utility;
using DORNEMEX.UI.MachUI;
using DORNEMEX.CharacterManager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Common_CharacterCreator
{
    /// <summary>
    /// Overrides mach_init, mach_transition_on, mach_update and mach_transition_off, which share
    /// the fields below. get_screen_ready runs from mach_transition_on and must finish before
    /// mach_update reads the camera animator and the edit model.
    /// </summary>
    public class Common_CharacterCreatorHandler : AMachScreenHandler<Common_CharacterCreatorReturn>
    {
        /// <summary>
        /// Character being edited. load_selected_preset and load_career_character replace it as a
        /// whole, and show_appropriate_options_and_update_character overwrites its outfit_def from
        /// the screen's live outfit.
        /// </summary>
        private CharacterState m_character_state;
        /// <summary>
        /// Model built from m_character_state in init_character_edit_instances. Each refresh pushes
        /// the state into it, and mach_transition_off destroys its GameObject.
        /// </summary>
        private ICharacterEditInstance m_character_edit_instance;
        /// <summary>
        /// Parent of the edit model. Analog rotation and forced rotations change this object's
        /// local Y euler angle, not the model's own.
        /// </summary>
        private GameObject m_character_rotater_object;
        private bool m_put_garage_view_back_on_exit = true;
        /// <summary>
        /// Selects which input branch mach_update runs; it starts at MAIN_MODE, the enum default.
        /// </summary>
        private CCHState m_state;
        /// <summary>
        /// Null for career or standalone editing. When set, the save path writes only the outfit
        /// definition to that persona's JSON file and stores no names.
        /// </summary>
        private PersonaId m_persona_id;
        /// <summary>
        /// Hash of the camera animator state that zoom scrubs: Play with normalized time
        /// active_zoom_amt sets the pose along that state's clip, from 0 at its start to 1 at its
        /// end.
        /// </summary>
        int normal_anim = Animator.StringToHash("NormalView");
        private Animator m_camera_animator;
        /// <summary>
        /// Hashes of every Trigger parameter on the camera animator, gathered in get_screen_ready
        /// so clear_cam_animator_triggers can reset them all.
        /// </summary>
        private List<int> m_render_cam_animator_triggers = new List<int>();
        /// <summary>
        /// Last camera target applied; change_camera_state compares new targets against it to skip
        /// repeated requests for the same rotation and zoom.
        /// </summary>
        private CharacterCameraPositionInfo m_camera_state = new CharacterCameraPositionInfo();
        private CharacterManager.CharacterManager m_character_manager;
        /// <summary>
        /// Full paths of the preset files, filtered and sorted by repopulate_presets; the Preset
        /// slider payload indexes into it. It is null until repopulate_presets first runs.
        /// </summary>
        private string[] preset_files;
        /// <summary>
        /// Highest three-digit number among the scanned preset files; the debug N key increments it
        /// to name the next file.
        /// </summary>
        private int last_saved_number = -1; // we dont know the last saved number yet.
        private int last_loaded_number = -1; // we dont know the last loaded number yet.
        /// <summary>
        /// Set by the debug L key. While it is true, repopulate_presets keeps preset_files instead
        /// of rescanning, and the N key names files with non_stardriver_filename_base.
        /// </summary>
        private bool m_working_on_driver_characters = false;
        /// <summary>
        /// Only the first entry is used, as the folder for the paths that get_next_driver_character
        /// builds.
        /// </summary>
        private string[] driver_character_paths = new string[]
        {
            "Assets/DORNEMEX/Data/DriverCharacters"
        };
        /// <summary>
        /// Rotator Y angle captured at the end of setup; take_snapshot restores it so every
        /// snapshot uses the same facing.
        /// </summary>
        float original_rotation_y;
        /// <summary>
        /// Normalized camera clip time, kept within 0..1 by manual zoom; 1 is the value used before
        /// any camera target is applied.
        /// </summary>
        float active_zoom_amt = 1f;
        /// <summary>
        /// auto_zoom, desired_zoom_amt, zoom_from_amt and zoom_t describe a timed zoom that
        /// set_zoom_level starts; zoom_t counts down from TIME_OF_FORCE_ROTATE to 0.
        /// </summary>
        bool auto_zoom = false;
        float desired_zoom_amt;
        float zoom_from_amt;
        float zoom_t;
        /// <summary>
        /// Model local Z captured when a zoom is set; adjust_our_pivot eases from it to the
        /// zoom-dependent target during a timed zoom.
        /// </summary>
        float zoom_offset_z = 0f;
        /// <summary>
        /// MAIN_MODE moves through the option list. COLOR_PICKER and DECAL_PICKER are entered by
        /// Accept on a swatch or sprite-selector row and lead back to MAIN_MODE.
        /// </summary>
        private enum CCHState
        {
            MAIN_MODE,
            COLOR_PICKER,
            DECAL_PICKER,
        };

        /// <summary>
        /// Filled from the career controls in load_career_character and sent to the screen in
        /// set_up_name_entry; they stay empty outside career.
        /// </summary>
        string first_name = "";
        string last_name = "";

        /// <summary>
        /// Gate on the Preset row. When false, Left and Right there open a confirmation popup
        /// instead of switching presets.
        /// </summary>
        bool m_is_allowing_prefab_changes = false;
        /// <summary>
        /// Requests one more refresh of the character at the top of the next mach_update iteration,
        /// one frame after the change that set it.
        /// </summary>
        bool m_copy_outfit_texture_next_frame = false;
        /// <summary>
        /// Shadow settings in place before the screen opened, restored in mach_transition_off when
        /// a render pipeline exists.
        /// </summary>
        ShadowSettings m_prev_shadow_settings;

        /// <summary>
        /// Preset file names are the base, three digits and ".txt"; index 7 gives
        /// CharacterPreset007.txt.
        /// </summary>
        const string filename_base = "CharacterPreset";
        const string non_stardriver_filename_base = "NonStarDriver_Preset_";

        /// <summary>
        /// Start angle, end angle and remaining time of the eased rotation set by
        /// smooth_force_character_rotation; m_y_rot_t above 0 means the rotation is still running.
        /// </summary>
        float m_y_rotation_start;
        float m_y_rotation_end;
        float m_y_rot_t;
        /// <summary>
        /// Duration in seconds shared by the eased rotation and the timed zoom.
        /// </summary>
        const float TIME_OF_FORCE_ROTATE = 0.375f;
        /// <summary>
        /// Passed to the platform keyboard as its length limit for name entry.
        /// </summary>
        const int NAME_SIZE_LIMIT = 16;

        /// <summary>
        /// Set when the save path runs. It stops per-frame camera and rotation input while the exit
        /// proceeds, and it makes transition off run SaveOutfitTextures once.
        /// </summary>
        bool m_save_outfit_after_transition_off = false;

        /// <summary>
        /// True when a career company exists; set in get_screen_ready.
        /// </summary>
        bool m_is_career;
        /// <summary>
        /// Chooses the button that leaves the main list: ALT1 when true, Cancel when false.
        /// determine_button_prompts shows prompts that match this choice.
        /// </summary>
        bool m_use_x_button_to_back_out;
        
        /// <summary>
        /// Variant with no persona: the save path writes to the career character state.
        /// </summary>
        public Common_CharacterCreatorHandler(bool put_garage_view_back_on_exit, bool x_button_backs_out) : base(typeof(Common_CharacterCreator).ToString(), HandlerAction.HA_PRESENT)
        {
            m_put_garage_view_back_on_exit = put_garage_view_back_on_exit;
            m_persona_id = null;
            m_use_x_button_to_back_out = x_button_backs_out;
        }

        /// <summary>
        /// Persona variant: saving writes the outfit to the persona file, and Cancel always backs
        /// out.
        /// </summary>
        public Common_CharacterCreatorHandler(PersonaId persona_id, bool put_garage_view_back_on_exit) : base(typeof(Common_CharacterCreator).ToString(), HandlerAction.HA_PRESENT)
        {
            m_put_garage_view_back_on_exit = put_garage_view_back_on_exit;
            m_persona_id = persona_id;
            m_use_x_button_to_back_out = false;
        }

        /// <summary>
        /// Default result, reported as HA_EXIT with no selection set.
        /// </summary>
        public override Common_CharacterCreatorReturn GetExitValue()
        {
            return new Common_CharacterCreatorReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Stores the result for the base handler and returns true, so callers can assign the call
        /// straight to should_exit.
        /// </summary>
        bool exit_screen(Common_CharacterCreatorReturn.ReturnValue return_value, HandlerAction action_to_exit)
        {
            Common_CharacterCreatorReturn exit_value = new Common_CharacterCreatorReturn(action_to_exit);
            exit_value.selection = return_value;
            SetReturnValue(exit_value);
            return true;
        }

        /// <summary>
        /// Zero-pads to three digits. Index 1000 or above gives four digits, and repopulate_presets
        /// would then skip the file at its length check.
        /// </summary>
        string get_preset_filename(int save_idx)
        {
            return filename_base + save_idx.ToString("D3") + ".txt";
        }

        /// <summary>
        /// Same pattern with non_stardriver_filename_base; 2 gives NonStarDriver_Preset_002.txt.
        /// </summary>
        string get_star_driver_preset_filename(int save_idx)
        {
            return non_stardriver_filename_base + save_idx.ToString("D3") + ".txt";
        }


        /// <summary>
        /// Returns the CharacterPresets folder under the common streaming assets path and creates
        /// it when it is missing, so Directory.GetFiles in repopulate_presets does not throw
        /// DirectoryNotFoundException.
        /// </summary>
        string get_saved_preset_path()
        {
            string save_path_dir = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common),"CharacterPresets");
            if (!Directory.Exists(save_path_dir))
            {
                Directory.CreateDirectory(save_path_dir);
            }
            return save_path_dir;
        }


        /// <summary>
        /// Finds the lowest index, counting from 0, whose driver-character path is not yet in
        /// preset_files, and leaves last_saved_number at that index. With ..._000.txt and
        /// ..._001.txt present it returns the path ending in NonStarDriver_Preset_002.txt.
        /// </summary>
        string get_next_driver_character()
        {
            string preset_combined_path = "";
            last_saved_number = 0;

            while (true)
            {
                string filename = get_star_driver_preset_filename(last_saved_number);
                preset_combined_path = Path.Combine(driver_character_paths[0], filename);
                // Backslashes that Path.Combine may produce are turned into forward slashes before
                // the exact string comparison below.
                preset_combined_path = preset_combined_path.Replace("\\", "/");

                // have to see if we are using this file...
                int idx = Array.FindIndex(preset_files, c => { return (c == preset_combined_path); });
                if (idx == -1)
                {
                    // found a good filename
                    return preset_combined_path;
                }

                last_saved_number++;

                // failsafe.
                if (last_saved_number >= 1000)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Setup sequence run once from mach_transition_on; each step relies on the ones before it.
        /// </summary>
        IEnumerator get_screen_ready()
        {
            // Waits for the garage camera to switch into character creator mode before the
            // lighting and model setup.
            yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.CHARACTER_CREATOR);
            // Three-color ambient lighting for the character; mach_transition_off restores the
            // garage lighting through UIGarage.SetGarageLighting.
            RenderSettings.ambientMode = AmbientMode.Trilight;
            RenderSettings.ambientLight = new Color(0.1730f, 0.2509804f, 0.3686275f);
            RenderSettings.ambientEquatorColor = new Color(0.227451f, 0.3019608f, 0.3686275f);
            RenderSettings.ambientGroundColor = new Color(0.1647059f, 0.1529412f, 0.15f);

            m_is_career = (GSProxy.gameState.GetCareerCompany() != null);

            m_screen.DoImmediateAction("SetCareerMode", m_is_career);

            // Character assets must be available before init_character_edit_instances can create
            // the edit model.
            yield return CharacterManager.CharacterManager.SetupForEdit();
            yield return wait_for_character_edit_load();

            yield return m_screen.DoAction("GetScreenReady");

            // The state must exist before the model is built from it, and the model must exist
            // before repopulate_presets, which ends by refreshing the character.
            init_character_state();
            init_character_edit_instances();

            repopulate_presets();

            // Runs after repopulate_presets so that a valid career character replaces the preset
            // that repopulate_presets loaded. It also loads the names that set_up_name_entry
            // shows.
            load_career_character();

            // Locks preset changes whatever load_career_character chose, so the first Left or
            // Right on the Preset row asks for confirmation.
            m_is_allowing_prefab_changes = false;

            // Loads the screen's outfit controls from the character state or the persona file
            // before the next refresh reads the live outfit back.
            initialize_list_options();

            show_appropriate_options_and_update_character();

            yield return set_up_name_entry();

            // Rebinds the camera animator and scrubs it to active_zoom_amt, and Update(0) applies
            // that pose at once. change_camera_state with immediate set then jumps straight to the
            // preset camera target.
            GameObject obox = UIGarage.GetGarageUIScript().GetCharacterCreatorCameraPlacement();
            m_camera_animator = obox.GetComponent<Animator>();
            m_camera_animator.Rebind();
            m_camera_animator.Play(normal_anim, 0, active_zoom_amt);
            m_camera_animator.Update(0.0f);
            change_camera_state(TextureBuilder.TextureBuilder.Instance.GetPresetSelectCameraPos(), true);

            // The list is cleared first so that running setup again does not add duplicate trigger
            // hashes.
            m_render_cam_animator_triggers.Clear();
            for (int i = 0; i < m_camera_animator.parameterCount; i++)
            {
                if (m_camera_animator.parameters[i].type == AnimatorControllerParameterType.Trigger)
                {
                    m_render_cam_animator_triggers.Add(m_camera_animator.parameters[i].nameHash);
                }
            }

            if (preset_files.Length > 0 && m_is_allowing_prefab_changes)
            {
                load_selected_preset();
                show_appropriate_options_and_update_character();
            }

            // Read after change_camera_state's forced rotation, so it holds the preset-view angle.
            Vector3 euler = m_character_rotater_object.transform.localEulerAngles;
            original_rotation_y = euler.y;

            // initialize outfit overrides
            m_character_manager.OverrideOutfit(TextureBuilder.TextureBuilder.Instance.GetLiveOutfitTexture());
            m_character_manager.OverrideHat(TextureBuilder.TextureBuilder.Instance.GetLiveHatTexture());

            yield return null;
            show_appropriate_options_and_update_character();

            determine_button_prompts(m_state);

            // Called last, when every option holds its starting value.
            m_screen.DoImmediateAction("MarkListSavepoint");
        }

        /// <summary>
        /// Runs before transition on. It saves the shadow settings so they can be restored, applies
        /// the character creator shadow quality, and pushes a loading indicator that
        /// mach_transition_on removes with PopAllLoad.
        /// </summary>
        protected override void mach_init()
        {
            var pipeline = DORNEMEXRenderPipeline.TryGlobal();
            if(pipeline != null)
            {
                m_prev_shadow_settings = pipeline.GetShadowSettings();
            }
            MonoLazySingleton<DORNEMEXShadowQualitySettings>.Instance.ApplyCharacterCreatorSettings();
            Globals.LoadingIndicator.PushLoad("CharacterCreatorSetup");

            bool is_career = (GSProxy.gameState.GetCareerCompany() != null);
            // Base-class flag, set true only when there is no career company.
            m_trans_off_waits_for_next_screen = !is_career;

            base.mach_init();
        }

        /// <summary>
        /// Cleans up any existing character manager, creates a fresh one and runs setup. After the
        /// base transition it shows the intro popup on the career intro path.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            // A manager left by another screen finishes its cleanup before the new one is created.
            if (BaseSingleton<CharacterManager.CharacterManager>.isInstantiated)
                yield return BaseSingleton<CharacterManager.CharacterManager>.Instance.CleanUp();
            m_character_manager = new CharacterManager.CharacterManager();

            yield return get_screen_ready();

            // Asks mach_update to refresh the character on its first iteration, and waits one
            // frame before the intro animation plays.
            m_copy_outfit_texture_next_frame = true;
            yield return null;

            m_character_edit_instance.IntroAnimation();

            Globals.LoadingIndicator.PopAllLoad();

            yield return base.mach_transition_on();

            // Career intro path only: a one-button popup shown after the screen has transitioned
            // on.
            if (m_is_career && GSProxy.gameState.GetCareerCompany().ShouldTakeIntroPath())
            {
                string title_text = "Welcome to Career";
                string content_text = "First, let's <style=\"Accent\">create your driver</style>, then we'll see what you've got at the track.";
                string left_text = "Accept";

                BasicPopupHandler popupHandler_ = new BasicPopupHandler(HandlerAction.HA_PRESENT, title_text, content_text, left_text, "", true);
                yield return MachUIWindowManager.DoScreen(popupHandler_);
            }
        }

        /// <summary>
        /// Teardown order: leave camera mode, drop the edit manager and set up the default display,
        /// save outfit textures if the save path asked for it, clean up the screen, then restore
        /// shadows, lighting and the camera pose.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();

            if (m_put_garage_view_back_on_exit)
            {
                yield return UICar.GetGarageScriptCoordinator().LeaveMode();
            }

            UICar.GetMovement().RemoveUsersCustomZoom();

            // The edit manager is cleaned up and released before the manager for default display
            // is set up.
            yield return m_character_manager.CleanUp();
            m_character_manager = null;

            new CharacterManager.CharacterManager();
            yield return CharacterManager.CharacterManager.SetupForDefaultDisplay();

            // Runs once after the default display setup, and only when mach_update took the save
            // path.
            if (m_save_outfit_after_transition_off)
            {
                m_screen.DoImmediateAction("SaveOutfitTextures");
                m_save_outfit_after_transition_off = false;
            }

            yield return m_screen.DoAction("CleanupScreen");

            var pipeline = DORNEMEXRenderPipeline.TryGlobal();
            if(pipeline != null)
            {
                pipeline.SetShadowSettings(m_prev_shadow_settings);
            }

            UIGarage.SetGarageLighting();

            // DestroyImmediate with allowDestroyingAssets set to true removes the edit model's
            // GameObject at once.
            if (m_character_edit_instance != null)
            {
                UnityEngine.Object.DestroyImmediate(m_character_edit_instance.GetGameObject(), true);
            }

            // Scrubs the camera clip to the last zoom value and applies it at once; after a save
            // this is the 0.125 set by get_camera_zoom_ready.
            m_camera_animator.Play(normal_anim, 0, active_zoom_amt);
            m_camera_animator.Update(0.0f);
        }

        /// <summary>
        /// The screen's current selection id identifies the Preset row.
        /// </summary>
        bool is_on_preset_selection()
        {
            return (m_screen.GetValue<string>("CurrentSelection") == "Preset");
        }

        /// <summary>
        /// Reads the Preset slider index, loads that file into m_character_state and copies its
        /// outfit into the screen controls; it does nothing when there are no presets. The index
        /// has to be within preset_files, and repopulate_presets and select_this_file keep it
        /// there.
        /// </summary>
        void load_selected_preset()
        {
            int selection_value = m_screen.GetValue<string, int>("GetPayloadById", "Preset");
            if (preset_files.Length > 0)
            {
                m_character_state = CharacterState.LoadCharacterStateFromFile(preset_files[selection_value]);
                TextureBuilder.TextureBuilder.OutfitDefinition outfit_def = new TextureBuilder.TextureBuilder.OutfitDefinition();
                outfit_def.CopyOutfitDefinition(m_character_state.outfit_def);
                m_screen.DoImmediateAction("SetFromOutfitDef", outfit_def);
            }
        }


        /// <summary>
        /// Rescans the preset files unless driver-character mode is on. It keeps the current slider
        /// index while it is still in range (otherwise 0), resets both style sliders to 0, loads
        /// the selected preset and refreshes the character.
        /// </summary>
        void repopulate_presets()
        {
            var selection_value = m_screen.GetValue<string, int>("GetPayloadById", "Preset");

            if (!m_working_on_driver_characters)
            {

                last_saved_number = -1; // we dont know the last saved number yet.
                last_loaded_number = -1;

                string save_path_dir = get_saved_preset_path();

                // Every .txt file in the folder; the loop below keeps only names made of exactly
                // the base, three digits and .txt.
                preset_files = Directory.GetFiles(save_path_dir, "*.txt");

                List<string> file_array = new List<string>();
                const int DIGIT_COUNT = 3;
                const int EXT_COUNT = 4; //".txt"
                // 15 characters of base, 3 digits and 4 for the extension make 22, as in
                // CharacterPreset012.txt.
                int preset_filename_count = (filename_base.Length + DIGIT_COUNT + EXT_COUNT);
                for (int i = 0; i < preset_files.Length; i++)
                {
                    string filename = Path.GetFileName(preset_files[i]);
                    if (filename.StartsWith(filename_base) != true)
                        continue;

                    if (filename.Length != preset_filename_count)
                        continue;

                    int num_start_idx = filename_base.Length;
                    bool pass_filecheck = true;
                    // Each of the three characters after the base must be numeric;
                    // CharacterPresetA12.txt passes the length check but fails here.
                    for (int j = 0; j < DIGIT_COUNT; j++)
                    {
                        if (Char.IsNumber(filename[num_start_idx + j]) != true)
                        {
                            pass_filecheck = false;
                        }
                    }
                    if (pass_filecheck != true)
                        continue;

                    file_array.Add(preset_files[i]);
                }

                preset_files = file_array.ToArray();

                // Sorted by full path. Because the folder is the same and the digits are
                // zero-padded, the files end up in file-number order and the slider index follows
                // the file number.
                Array.Sort(preset_files);

                for (int i = 0; i < preset_files.Length; i++)
                {
                    // Takes the three digits before ".txt": for .../CharacterPreset012.txt the
                    // last seven characters are 012.txt, which gives 12. Both counters end at the
                    // highest number found, or stay at -1 when there are no files.
                    int saved_number = Convert.ToInt32(preset_files[i].Substring(preset_files[i].Length - 7, 3));
                    if (saved_number > last_saved_number)
                        last_saved_number = saved_number;
                    if (saved_number > last_loaded_number)
                        last_loaded_number = saved_number;
                }
            }



            // Keeps the current slider position while it still indexes a file; position 5 with 3
            // files becomes 0.
            if (selection_value >= preset_files.Length)
            {
                selection_value = 0;
            }
            // Repopulating unlocks preset changes, so Left and Right on the Preset row switch
            // directly until another option is edited.
            m_is_allowing_prefab_changes = true;

            update_slider("Preset", preset_files.Length, selection_value);
            update_slider("Outfit Style", TextureBuilder.TextureBuilder.Instance.GetOutfitStyleCount(), 0);
            update_slider("Hat Pinstripe", TextureBuilder.TextureBuilder.Instance.GetHatStyleCount(), 0);
            load_selected_preset();

            show_appropriate_options_and_update_character();
        }

        /// <summary>
        /// Matches on the file name without folder or extension, so a path built with different
        /// slashes still finds its entry; returns -1 when there is no match.
        /// </summary>
        int find_idx_in_filelist(string filename)
        {
            string trimmer_filename = Path.GetFileNameWithoutExtension(filename);
            for (int i = 0; i < preset_files.Length; i++)
            {
                if (Path.GetFileNameWithoutExtension(preset_files[i]) == trimmer_filename)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves the Preset slider to the given file and loads it; an unknown file leaves
        /// everything unchanged.
        /// </summary>
        void select_this_file(string filename)
        {

            int idx = find_idx_in_filelist(filename);
            if (idx != -1)
            {
                update_slider("Preset", preset_files.Length, idx);
                load_selected_preset();
                show_appropriate_options_and_update_character();
            }
        }

        /// <summary>
        /// Left and Right are blocked only on the Preset row while preset changes are locked.
        /// </summary>
        bool allow_right_left()
        {
            if ((m_is_allowing_prefab_changes == false) && is_on_preset_selection())
                return false;

            return true;
        }

        /// <summary>
        /// Confirmation popup. Preset changes are unlocked only when the player accepts; otherwise
        /// the lock stays.
        /// </summary>
        IEnumerator unlock_preset_change()
        {
            BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Are You Sure?", "Would you like to select a preset driver?\nThis will change your current settings.", "Yes", "No", true);
            yield return MachUIWindowManager.DoScreen(popupHandler);

            if (popupHandler.GetReturnValue().Accepted())
            {
                m_is_allowing_prefab_changes = true;
            }
        }

        /// <summary>
        /// Places the model along local Z from the zoom level: target = (1 - active_zoom_amt) *
        /// factor, where factor is 0.1, or -0.01 on pages 2 and 3. Zoom 0.125 on page 0 gives 0.875
        /// * 0.1 = 0.0875; on page 2 it gives -0.00875.
        /// </summary>
        void adjust_our_pivot()
        {
            // set new pivot
            float z_adjust = 0.1f;
            float to_adjust = 0f;
            int page = m_screen.GetValue<int>("GetPage");
            if (page == 2 || page == 3)
            {
                z_adjust = -0.01f;
                to_adjust = (1.0f - active_zoom_amt) * z_adjust;
            }
            else
            {
                to_adjust = (1.0f - active_zoom_amt) * z_adjust;
            }


            Vector3 pos = m_character_edit_instance.GetGameObject().transform.localPosition;

            // SmoothStep with the ratio zoom_t / 0.375 gives zoom_offset_z at the start (ratio 1)
            // and the target at the end (ratio 0).
            if (auto_zoom)
                pos.z = Mathf.SmoothStep(to_adjust, zoom_offset_z, zoom_t / TIME_OF_FORCE_ROTATE);
            else
                pos.z = to_adjust;


            m_character_edit_instance.GetGameObject().transform.localPosition = pos;

        }

        /// <summary>
        /// One iteration per frame: any pending refresh, input for the current state, then camera
        /// and rotation, ClearInput and a yield. The loop returns only when a branch sets
        /// should_exit through exit_screen.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while (should_exit == false)
            {
                // Second refresh requested by an earlier change, run here one frame later.
                if (m_copy_outfit_texture_next_frame)
                {
                    show_appropriate_options_and_update_character();
                    m_copy_outfit_texture_next_frame = false;
                }

                switch (m_state)
                {
                    case CCHState.MAIN_MODE:
                        // The back button depends on m_use_x_button_to_back_out.
                        if ((m_use_x_button_to_back_out == false && m_input_state.CANCEL_BTN) ||
                            (m_use_x_button_to_back_out == true && m_input_state.ALT1_BTN))
                        {
                            // Leaving asks to save only when something changed or a career still
                            // has its default character; otherwise it exits at once with HA_BACK.
                            if (m_screen.GetValue<bool>("HaveMadeChanges") || (m_is_career && CareerCharacterState.IsDefaultCharacter()))
                            {
                                // On the career intro path there is no popup and no memory card
                                // save. With no career company the null-conditional yields false,
                                // so saving is offered.
                                var should_save_cc_changes = !(GSProxy.gameState.GetCareerCompany()?.ShouldTakeIntroPath() ?? false);
                                BasicPopupHandler popupHandler = null;
                                if (should_save_cc_changes)
                                {
                                    // A career gets a Save/Cancel popup; other cases use the
                                    // single-argument HA_ACCEPT popup.
                                    popupHandler = m_is_career
                                    ? new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Save Changes", "Would you like to save your changes?", "Save", "Cancel", true)
                                    : new BasicPopupHandler(HandlerAction.HA_ACCEPT);
                                    yield return MachUIWindowManager.DoScreen(popupHandler);
                                }
                                // Skipping the popup counts as accepting.
                                if (!should_save_cc_changes || popupHandler.GetReturnValue().Accepted())
                                {
                                    // Persona editing saves only the outfit definition, as UTF-8
                                    // JSON, and only when the file can be written. If it cannot,
                                    // nothing is written and the screen still exits.
                                    if (m_persona_id != null)
                                    {
                                        TextureBuilder.TextureBuilder.OutfitDefinition outfit_def = new TextureBuilder.TextureBuilder.OutfitDefinition();
                                        outfit_def.CopyOutfitDefinition(get_character_state().outfit_def);
                                        string filepath = TextureBuilder.TextureBuilder.Instance.GetPersonaOutfitDefPath(m_persona_id);
                                        if (DORNEMEXFileUtil.CanWriteFile(filepath))
                                        {
                                            string outfit_json = outfit_def.SerializeToJSON();
                                            File.WriteAllBytes(filepath, Encoding.UTF8.GetBytes(outfit_json));
                                        }
                                    }
                                    else
                                    {
                                        // Career save: store the state as non-default, save the
                                        // assets and the names, request outfit texture saving at
                                        // transition off, zoom the camera for the snapshot, record
                                        // the award, take the snapshot, then save to the memory
                                        // card outside the intro path.
                                        CareerCharacterState.SetCharacterState(m_character_state, is_default: false);
                                        CharacterManager.CharacterManager.SaveCharacterAssets(m_character_state);

                                        yield return store_name();

                                        // Setting this here also stops camera and rotation input
                                        // on the frames while the exit runs.
                                        m_save_outfit_after_transition_off = true;

                                        get_camera_zoom_ready();
                                        m_camera_animator.Play(normal_anim, 0, active_zoom_amt);

                                        AwardManager.NotifyAwardCompleted(AwardType.CREATE_CHARACTER);
                                        yield return take_snapshot();
                                        if (should_save_cc_changes)
                                            yield return MemCardSystem.Save();
                                    }

                                    should_exit = exit_screen(Common_CharacterCreatorReturn.ReturnValue.SAVE_AND_EXIT, HandlerAction.HA_CONFIRM);
                                }
                                else if (!popupHandler.GetReturnValue().Canceled())
                                {

                                    // Reached when the popup is neither accepted nor canceled: the
                                    // assets are saved but the career state and names are not, and
                                    // the result is EXIT rather than SAVE_AND_EXIT. A canceled
                                    // popup falls through and the screen stays open.
                                    CharacterManager.CharacterManager.SaveCharacterAssets(m_character_state);

                                    should_exit = exit_screen(Common_CharacterCreatorReturn.ReturnValue.EXIT, HandlerAction.HA_CONFIRM);

                                }
                            }
                            else
                            {
                                // Nothing changed, so the screen exits without saving.
                                should_exit = exit_screen(Common_CharacterCreatorReturn.ReturnValue.SAVE_AND_EXIT, HandlerAction.HA_BACK);
                            }
                        }
                        else if (m_input_state.UP == true)
                        {
                            // Up and Down move the selection, refresh the character and aim the
                            // camera at the new row.
                            m_screen.DoImmediateAction("SelectUp");
                            show_appropriate_options_and_update_character();
                            animate_camera();
                        }
                        else if (m_input_state.DOWN == true)
                        {
                            m_screen.DoImmediateAction("SelectDown");
                            show_appropriate_options_and_update_character();
                            animate_camera();
                        }
                        else if (m_input_state.RIGHT == true)
                        {
                            // On the locked Preset row the player is asked first, and the selected
                            // preset loads only after acceptance.
                            if (!allow_right_left())
                            {
                                yield return unlock_preset_change();
                                if (m_is_allowing_prefab_changes == true)
                                {
                                    load_selected_preset();
                                    show_appropriate_options_and_update_character();
                                    m_copy_outfit_texture_next_frame = true;
                                }
                            }
                            else
                            {
                                // Editing any other row locks preset changes again, so a later
                                // preset switch asks before replacing those edits.
                                if (!is_on_preset_selection())
                                {
                                    m_is_allowing_prefab_changes = false;
                                }
                                // After the move, the Preset row loads the newly selected file.
                                yield return m_screen.DoAction("SelectRight");
                                if (is_on_preset_selection())
                                {
                                    load_selected_preset();
                                }
                                show_appropriate_options_and_update_character();
                                m_copy_outfit_texture_next_frame = true;
                            }
                        }
                        else if (m_input_state.LEFT == true)
                        {
                            // Mirrors the Right branch, using SelectLeft.
                            if (!allow_right_left())
                            {
                                yield return unlock_preset_change();
                                if (m_is_allowing_prefab_changes == true)
                                {
                                    load_selected_preset();
                                    show_appropriate_options_and_update_character();
                                    m_copy_outfit_texture_next_frame = true;
                                }
                            }
                            else
                            {
                                if (!is_on_preset_selection())
                                {
                                    m_is_allowing_prefab_changes = false;
                                }
                                yield return m_screen.DoAction("SelectLeft");
                                if (is_on_preset_selection())
                                {
                                    load_selected_preset();
                                }
                                show_appropriate_options_and_update_character();
                                m_copy_outfit_texture_next_frame = true;
                            }

                        }
                        else if (m_input_state.ACCEPT_BTN == true)
                        {
                            // Accept opens the color picker on swatch rows, the decal picker on
                            // sprite-selector rows and the keyboard on name rows; on any other row
                            // it plays the Bonk sound.
                            if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveColorSwatch") == true)
                            {
                                m_state = CCHState.COLOR_PICKER;
                                yield return m_screen.DoAction("ModifyPaintColor");
                                determine_button_prompts(m_state);

                            }
                            else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveSpriteSelector") == true)
                            {
                                m_state = CCHState.DECAL_PICKER;
                                yield return m_screen.DoAction("ModifyDecal");
                                determine_button_prompts(m_state);
                            }
                            else if (is_name_entry())
                            {
                                play_sound(HandlerAction.HA_ACCEPT);

                                string new_name = null;

                                // Call the screen to give me the "Old" name.
                                string id = m_screen.GetValue<string>("CurrentSelection");
                                string old_name = m_screen.GetValue<string, string>("GetNameById", id);

                                // need to ensure the return value of the keyboard is not null, to allow the screen to decide what to do.
                                if (string.IsNullOrEmpty(old_name))
                                {
                                    old_name = "";
                                }

                                // The darkener is pushed before the keyboard and popped after the
                                // loop, so it also covers the error popups shown in between.
                                ScreenDarkener screen_darkener = UI_Attach.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>();
                                const string SAFETY_DARK_ID = "SAFETY_DARKENER";
                                screen_darkener.PushDarkener(SAFETY_DARK_ID, false);

                                // It appears we need to loop and enter proper name.
                                while (true)
                                {
                                    // Loops until the player accepts a non-empty name or cancels.
                                    // An accepted empty name shows an error and reopens the
                                    // keyboard, and any other exit state reopens it at once.
                                    var keyboard = PlatformProxy.platformUserFeatures.GetKeyboard();
                                    yield return keyboard.ShowKeyboard("Name Entry", "Please enter your name for Career", NAME_SIZE_LIMIT);
                                    if (keyboard.GetLastResult().exit_state == PlatformKeyboardExitState.ACCEPTED)
                                    {
                                        new_name = keyboard.GetLastResult().text;
                                        if (string.IsNullOrEmpty(new_name) == false)
                                        {
                                            break;
                                        }
                                        BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_ERROR, "Missing Name", "The name field cannot be blank. Please enter a new name.", true);
                                        yield return MachUIWindowManager.DoScreen(popupHandler);
                                    }
                                    else if (keyboard.GetLastResult().exit_state == PlatformKeyboardExitState.CANCELED)
                                    {
                                        break;
                                    }
                                }

                                // A cancel leaves new_name null, so the previous name is kept;
                                // old_name was already turned into "" when empty, so the result is
                                // never null.
                                if (string.IsNullOrEmpty(new_name))
                                {
                                    new_name = old_name;
                                }

                                if (string.IsNullOrEmpty(new_name))
                                {
                                    new_name = "";
                                }

                                // Remove rich text formatting from the name
                                new_name = StringUtil.RemoveCharacterSetFromString(new_name, StringUtil.RemoveCharacterSetType.StringAndRichTextFormatting);

                                screen_darkener.PopDarkener(SAFETY_DARK_ID);
                                // The screen stores the cleaned name under the row id, which is
                                // FirstName or LastName.
                                m_screen.DoImmediateAction("SetName", new NamePacket(id, new_name));
                            }
                            else // could be that they pushed A on a non-supported menu option.. Ugly, but the interim...
                            {
                                AudioSystem.DORNEMEXAudio.PlayUISound(UISound.Bonk);
                            }
                        }
                        else if (m_input_state.RIGHT_BUMPER == true)
                        {
                            // The screen receives the refresh as a callback; the camera is aimed
                            // again one frame later.
                            m_screen.DoImmediateAction("RightBumper", new Action(show_appropriate_options_and_update_character));
                            yield return null;
                            animate_camera();
                        }
                        else if (m_input_state.LEFT_BUMPER)
                        {
                            m_screen.DoImmediateAction("LeftBumper", new Action(show_appropriate_options_and_update_character));
                            yield return null;
                            animate_camera();
                        }

                        // Debug functionality
                        if (Policy.IsReleaseBuild() == false)
                        {
                            string preset_combined_path = "";
                            // N saves the current character as a new preset. In driver-character
                            // mode it uses the next free NonStarDriver file; otherwise it uses the
                            // number after last_saved_number, so 12 gives CharacterPreset013.txt.
                            // It then rescans and selects the new file.
                            if (InputSys.Global().Debug_GetKeyHit(DORNEMEXKeyCode.N))
                            {
                                if (m_working_on_driver_characters)
                                {
                                    preset_combined_path = get_next_driver_character();
                                }
                                else
                                {
                                    last_saved_number++;
                                    string filename = get_preset_filename(last_saved_number);
                                    preset_combined_path = Path.Combine(get_saved_preset_path(), filename);
                                    preset_combined_path = preset_combined_path.Replace("\\", "/");
                                }
                                CharacterState.WriteCharacterStateToFile(m_character_state, preset_combined_path);
                                repopulate_presets();
                                select_this_file(preset_combined_path);
                                m_is_allowing_prefab_changes = true;
                            }

                            // S overwrites the selected preset file or, when there are none,
                            // writes CharacterPreset000.txt into an existing preset folder.
                            if (InputSys.Global().Debug_GetKeyHit(DORNEMEXKeyCode.S))
                            {
                                preset_combined_path = "";
                                if (preset_files.Length > 0) // overwrite an existing files
                                {
                                    var selection_value = m_screen.GetValue<string, int>("GetPayloadById", "Preset");
                                    preset_combined_path = preset_files[selection_value];
                                }
                                else // create the first file.
                                {
                                    string save_path_dir = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common), "CharacterPresets");
                                    if (Directory.Exists(save_path_dir))
                                    {
                                        preset_combined_path = Path.Combine(save_path_dir, "CharacterPreset000.txt");
                                    }
                                }
                                m_is_allowing_prefab_changes = true;
                                CharacterState.WriteCharacterStateToFile(m_character_state, preset_combined_path);
                            }

                            // L switches to driver-character mode; the rescan that follows keeps
                            // the current preset_files.
                            if (InputSys.Global().Debug_GetKeyHit(DORNEMEXKeyCode.L))
                            {
                                m_working_on_driver_characters = true;
                                repopulate_presets();
                            }
                        }
                        break;
                    // Color picker: the screen decides when picking is finished, and the handler
                    // returns to main mode only when PickColorDone is true.
                    case CCHState.COLOR_PICKER:
                        if (m_input_state.ACCEPT_BTN == true)
                        {
                            ClearInput(); // disable further input, even though we are in a different state.. maybe we close?
                            yield return m_screen.DoAction("PickColorAcceptButton");
                            m_screen.DoImmediateAction("PickColorUpdateColor");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                            if (m_screen.GetValue<bool>("PickColorDone") == true)
                            {
                                m_state = CCHState.MAIN_MODE;
                                determine_button_prompts(m_state);
                            }
                        }
                        else if (m_input_state.CANCEL_BTN == true)
                        {
                            ClearInput(); // disable further input, even though we are in a different state.. maybe we close?
                            yield return m_screen.DoAction("PickColorBackButton");
                            m_screen.DoImmediateAction("PickColorUpdateColor");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                            if (m_screen.GetValue<bool>("PickColorDone") == true)
                            {
                                m_state = CCHState.MAIN_MODE;
                                determine_button_prompts(m_state);
                            }
                        }
                        else if (m_input_state.UP == true)
                        {
                            // Up and Down change the color live and then refresh the model.
                            m_screen.DoImmediateAction("PickColorUp");
                            m_screen.DoImmediateAction("PickColorUpdateColor");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                        }
                        else if (m_input_state.DOWN == true)
                        {
                            m_screen.DoImmediateAction("PickColorDown");
                            m_screen.DoImmediateAction("PickColorUpdateColor");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                        }
                        break;
                    // Decal picker: Accept and Cancel always return to main mode; Up, Down and
                    // ALT1 edit the slot and save it at once.
                    case CCHState.DECAL_PICKER:
                        if (m_input_state.ACCEPT_BTN == true)
                        {
                            ClearInput();
                            yield return m_screen.DoAction("AcceptDecalSelect");
                            show_appropriate_options_and_update_character();
                            m_state = CCHState.MAIN_MODE;
                            determine_button_prompts(m_state);
                        }
                        else if (m_input_state.CANCEL_BTN == true)
                        {
                            ClearInput();
                            yield return m_screen.DoAction("CancelDecalSelect");
                            show_appropriate_options_and_update_character();

                            m_copy_outfit_texture_next_frame = true;
                            m_state = CCHState.MAIN_MODE;
                            determine_button_prompts(m_state);
                        }
                        else if (m_input_state.UP == true)
                        {
                            m_screen.DoImmediateAction("PickDecalUp");
                            m_screen.DoImmediateAction("SaveDecalSlot");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                        }
                        else if (m_input_state.DOWN == true)
                        {
                            m_screen.DoImmediateAction("PickDecalDown");
                            m_screen.DoImmediateAction("SaveDecalSlot");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                        }
                        else if (m_input_state.ALT1_BTN)
                        {
                            m_screen.DoImmediateAction("SwitchDecalStyle");
                            m_screen.DoImmediateAction("SaveDecalSlot");
                            show_appropriate_options_and_update_character();
                            m_copy_outfit_texture_next_frame = true;
                        }
                        else if (m_input_state.RIGHT_BUMPER == true)
                        {
                            // Decal sets cycle only when more than one set exists.
                            if (TextureBuilder.TextureBuilder.Instance.GetTotalDecalSets() > 1)
                            {
                                m_screen.DoImmediateAction("NextDecalSet");
                            }
                        }
                        else if (m_input_state.LEFT_BUMPER == true)
                        {
                            if (TextureBuilder.TextureBuilder.Instance.GetTotalDecalSets() > 1)
                            {
                                m_screen.DoImmediateAction("PrevDecalSet");
                            }
                        }
                        break;
                }


                // Camera and rotation are updated every frame after input, but not once the save
                // path has started.
                if (get_character_edit_instance() != null && get_character_edit_instance().GetGameObject() != null)
                {


                    if (m_save_outfit_after_transition_off == false) // out of concern for when the screen is going off.
                    {
                        IGameControllerState input_state = InputSys.Global().GetPlayerControls(0).GetGameControllerState();

                        // Timed zoom: zoom_t counts down, and SmoothStep(desired, from, zoom_t /
                        // 0.375) moves from zoom_from_amt at the start to desired_zoom_amt at 0.
                        // When zoom_t drops below zero the zoom snaps to the target and manual
                        // zoom takes over again.
                        if (auto_zoom == true)
                        {
                            if (zoom_t > 0.0f)
                            {
                                zoom_t -= Time.deltaTime;

                                if (zoom_t < 0.0f)
                                {
                                    active_zoom_amt = desired_zoom_amt;
                                    zoom_t = 0.0f;
                                    auto_zoom = false;
                                }
                                else
                                {
                                    active_zoom_amt = Mathf.SmoothStep(desired_zoom_amt, zoom_from_amt, zoom_t / TIME_OF_FORCE_ROTATE);
                                }
                                m_camera_animator.Play(normal_anim, 0, active_zoom_amt);
                            }
                        }
                        else
                        {
                            // Manual zoom: stick values of magnitude 0.3 or less are ignored;
                            // otherwise the clip time changes by -0.01 times the value each frame,
                            // kept within 0..1. Full deflection of 1.0 lowers zoom from 1.0 to 0.9
                            // in ten frames.
                            float rot_amt = input_state.GetAnalog(DORNEMEX.Input.GameAnalogControlType.UI_ZOOM_IN_OUT);
                            if (Mathf.Abs(rot_amt) > 0.3f)
                            {
                                active_zoom_amt += (rot_amt * -0.01f);

                                if (active_zoom_amt > 1.0f)
                                    active_zoom_amt = 1.0f;

                                if (active_zoom_amt < 0.0f)
                                    active_zoom_amt = 0.0f;

                                m_camera_animator.Play(normal_anim, 0, active_zoom_amt);
                            }
                        }

                        // Eased forced rotation: progress (0.375 - m_y_rot_t) / 0.375 runs from 0
                        // to 1. With 0.1875 s left, SmoothStep gives 0.5, so the angle is halfway
                        // between the start and end angles.
                        if (m_y_rot_t > 0.0f)
                        {
                            // this means we are doing a smoothstep transition
                            m_y_rot_t -= Time.deltaTime;
                            if (m_y_rot_t < 0.0f)
                            {
                                m_y_rot_t = 0.0f;
                            }
                            force_character_rotation(Mathf.Lerp(m_y_rotation_start, m_y_rotation_end, Mathf.SmoothStep(0f, 1f, (TIME_OF_FORCE_ROTATE - m_y_rot_t) / TIME_OF_FORCE_ROTATE)));
                        }
                        else
                        {
                            // Manual rotation turns by -100 degrees per second times the stick
                            // value, so full deflection at 60 fps turns about 1.67 degrees a
                            // frame. The angle wraps: -3 becomes 357 and 365 becomes 5.
                            float rot_amt = input_state.GetAnalog(DORNEMEX.Input.GameAnalogControlType.UI_ROTATE_LEFT_RIGHT);
                            if (Mathf.Abs(rot_amt) > 0.3f)
                            {
                                Vector3 euler = m_character_rotater_object.transform.localEulerAngles;
                                euler.y += (rot_amt * Time.deltaTime * -100f);
                                if (euler.y > 360.0f)
                                    euler.y -= 360.0f;
                                if (euler.y < 0.0f)
                                    euler.y += 360.0f;
                                m_character_rotater_object.transform.localEulerAngles = euler;
                            }
                        }
                        // Runs every frame so the model's Z follows the current zoom and page.
                        adjust_our_pivot();
                    }
                }
                
                // Input is cleared once per frame so each press is handled only once.
                ClearInput();
                yield return null;
            }
        }

        /// <summary>
        /// Button prompts per state. Main mode shows either Cancel or the career ALT1 prompt,
        /// matching the back button chosen in the constructor, and only the decal picker shows the
        /// decal ALT1 prompt used by SwitchDecalStyle.
        /// </summary>
        void determine_button_prompts(CCHState given_state)
        {
            switch(given_state)
            {
                case CCHState.MAIN_MODE:
                    m_screen.DoImmediateAction("ShowCancelButton", !m_use_x_button_to_back_out);
                    m_screen.DoImmediateAction("ShowCareerAlt1Button", m_use_x_button_to_back_out);
                    m_screen.DoImmediateAction("ShowDecalAlt1Button", false);
                    break;
                case CCHState.COLOR_PICKER:
                    m_screen.DoImmediateAction("ShowCancelButton", true);
                    m_screen.DoImmediateAction("ShowCareerAlt1Button", false);
                    m_screen.DoImmediateAction("ShowDecalAlt1Button", false);
                    break;
                case CCHState.DECAL_PICKER:
                    m_screen.DoImmediateAction("ShowCancelButton", true);
                    m_screen.DoImmediateAction("ShowCareerAlt1Button", false);
                    m_screen.DoImmediateAction("ShowDecalAlt1Button", true);
                    break;
            }
        }

        /// <summary>
        /// Resets every collected trigger so none stays pending from earlier camera changes; does
        /// nothing before the animator is found.
        /// </summary>
        void clear_cam_animator_triggers()
        {
            if (m_camera_animator != null)
            {
                for (int i = 0; i < m_render_cam_animator_triggers.Count; i++)
                {
                    m_camera_animator.ResetTrigger(m_render_cam_animator_triggers[i]);
                }
            }
        }

        /// <summary>
        /// Starts an eased rotation from the current angle; mach_update carries it out over
        /// TIME_OF_FORCE_ROTATE seconds.
        /// </summary>
        void smooth_force_character_rotation(float y_rot)
        {
            Vector3 euler = m_character_rotater_object.transform.localEulerAngles;
            m_y_rotation_start = euler.y;
            m_y_rotation_end = y_rot;
            m_y_rot_t = TIME_OF_FORCE_ROTATE;
        }


        /// <summary>
        /// Sets the angle at once and places the model along Z again.
        /// </summary>
        void force_character_rotation(float y_rot)
        {
            Vector3 euler = m_character_rotater_object.transform.localEulerAngles;
            euler.y = y_rot;
            m_character_rotater_object.transform.localEulerAngles = euler;
            adjust_our_pivot();
        }

        /// <summary>
        /// When immediate, the zoom jumps to zoom_amt and the animator pose is applied now;
        /// otherwise a 0.375 s timed zoom starts from the current value. In both cases the model's
        /// current Z is kept in zoom_offset_z as the start point for adjust_our_pivot's easing.
        /// </summary>
        void set_zoom_level(float zoom_amt, bool immediate)
        {
            desired_zoom_amt = zoom_amt;
            zoom_offset_z = m_character_edit_instance.GetGameObject().transform.localPosition.z;
            if (immediate)
            {
                auto_zoom = false;
                zoom_from_amt = zoom_amt;
                zoom_t = 0.0f;
                active_zoom_amt = desired_zoom_amt;
                m_camera_animator.Play(normal_anim, 0, active_zoom_amt);
                m_camera_animator.Update(0.0f);
            }
            else
            {
                auto_zoom = true;
                zoom_from_amt = active_zoom_amt;
                zoom_t = TIME_OF_FORCE_ROTATE;
            }
        }

        /// <summary>
        /// Applies a target only when forced or when its rotation or zoom differs from the last
        /// one, so repeated calls with the same target do not restart the eased transition.
        /// Rotation and zoom are applied together, either instantly or eased, depending on
        /// immediate.
        /// </summary>
        void change_camera_state(CharacterCameraPositionInfo new_state, bool immediate)
        {
            if (immediate || m_camera_state.character_rotation != new_state.character_rotation || m_camera_state.character_zoom != new_state.character_zoom)
            {
                m_camera_state.character_rotation = new_state.character_rotation;
                m_camera_state.character_zoom = new_state.character_zoom;

                clear_cam_animator_triggers();

                if (immediate)
                {
                    force_character_rotation(m_camera_state.character_rotation);
                }
                else
                {
                    smooth_force_character_rotation(m_camera_state.character_rotation);
                }

                set_zoom_level(m_camera_state.character_zoom, immediate);
                
                adjust_our_pivot();
            }
        }

        /// <summary>
        /// Picks the camera target for the current row: the Preset row and each decal row have
        /// their own target, and any other row uses its page's target. Arms are lowered on pages 1
        /// to 3, except on the DECAL_IDS[6] and DECAL_IDS[7] rows.
        /// </summary>
        void animate_camera()
        {
            CharacterCameraPositionInfo cci = TextureBuilder.TextureBuilder.Instance.GetFullBodyCameraPos();

            int eCurPage = m_screen.GetValue<int>("GetPage");

            bool arms_down = false;
            switch (eCurPage)
            {
                case 2: // G rips page...
                case 3: // Rims Page..
                    arms_down = true;
                    cci = TextureBuilder.TextureBuilder.Instance.GetFullBodyCameraPos();
                    break;
                case 1: // Decals Page...
                    arms_down = true;
                    cci = TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(4);
                    break;
                case 0: // Head-Skin Page..
                default:
                    cci = TextureBuilder.TextureBuilder.Instance.GetPresetSelectCameraPos();
                    break;
            }


            string current_selection = m_screen.GetValue<string>("CurrentSelection");

            // A matching row id takes priority over the page target held in cci.
            if (current_selection == "Preset")
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetPresetSelectCameraPos(), false);
            }
            else if (current_selection == CC_Constants.DECAL_IDS[0])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(0), false); //torso1
            }
            else if (current_selection == CC_Constants.DECAL_IDS[1])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(1), false); //torso2
            }
            else if (current_selection == CC_Constants.DECAL_IDS[2])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(2), false); //torso3
            }
            else if (current_selection == CC_Constants.DECAL_IDS[3])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(3), false); //torso4
            }
            else if (current_selection == CC_Constants.DECAL_IDS[4])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(4), false); //torso5
            }
            else if (current_selection == CC_Constants.DECAL_IDS[5])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(5), false); //arm left
            }
            else if (current_selection == CC_Constants.DECAL_IDS[6])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(6), false); //arm right
                arms_down = false;
            }
            else if (current_selection == CC_Constants.DECAL_IDS[7])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(7), false); //belt
                arms_down = false;
            }
            else if (current_selection == CC_Constants.DECAL_IDS[8])
            {
                change_camera_state(TextureBuilder.TextureBuilder.Instance.GetOutfitDecalCameraPos(8), false); //belt
            }
            else //Default goes to full body
            {
                change_camera_state(cci, false);
            }
            m_character_edit_instance.ArmsDown(arms_down);
        }

        bool is_name_entry()
        {
            string selection = m_screen.GetValue<string>("CurrentSelection");
            return (selection == "FirstName" || selection == "LastName");
        }

        /// <summary>
        /// Career only: copies both names from the screen into the career controls and lets the
        /// driver name builder update when it exists.
        /// </summary>
        IEnumerator store_name()
        {
            var career = GSProxy.gameState.GetCareerCompany();
            if (career == null)
                yield break;

            string first_name = m_screen.GetValue<string, string>("GetNameById", "FirstName");
            string last_name = m_screen.GetValue<string, string>("GetNameById", "LastName");
            career.GetCharacterCreatorControls().SetCharacterName(first_name, last_name);

            if (BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.isInstantiated)
            {
                yield return BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.Instance.MaybeUpdateDriverName();
            }
        }


        int get_value(string slider)
        {
            return m_screen.GetValue<string, int>("GetPayloadById", slider);
        }

        /// <summary>
        /// Persona mode reads the outfit JSON file, or the default outfit when the file is missing;
        /// other modes copy the character state's outfit into a new definition.
        /// </summary>
        void initialize_list_options()
        {
            TextureBuilder.TextureBuilder.OutfitDefinition outfit_def = null;
            if (m_persona_id == null)
            {
                outfit_def = new TextureBuilder.TextureBuilder.OutfitDefinition();
                outfit_def.CopyOutfitDefinition(m_character_state.outfit_def);
            }
            else
            {
                string personaOutfitDefPath = TextureBuilder.TextureBuilder.Instance.GetPersonaOutfitDefPath(m_persona_id);
                // A missing file falls back to the default outfit. The JSON is the same format the
                // save path writes.
                if (File.Exists(personaOutfitDefPath))
                    outfit_def = TextureBuilder.TextureBuilder.OutfitDefinition.DeserializeFromJSON(Encoding.UTF8.GetString(File.ReadAllBytes(personaOutfitDefPath)));
                else
                    outfit_def = TextureBuilder.TextureBuilder.OutfitDefinition.MakeDefault();
            }
            m_screen.DoImmediateAction("SetFromOutfitDef", outfit_def);
        }

        /// <summary>
        /// Sets a slider's number of values and its current position through the screen.
        /// </summary>
        void update_slider(string menu_option, int total_values, int cur_value)
        {
            m_screen.DoImmediateAction("SetSliderMaxAndValue", new Common_CharacterCreator.SliderValueSetter(menu_option, total_values, cur_value));
        }

        void update_switch(string menu_option_id, string menu_option_label, int total_values, int cur_value, string[] labels)
        {
            m_screen.DoImmediateAction("UpdateSwitchOptions", new ElementControllers.MachElementControllers.MachBasicVerticalListController.SwitchOptionsSetter(
                menu_option_id, menu_option_label, 0, total_values, cur_value, labels));
        }

        void update_colorpicker(string menu_option, DORNEMEXColorPickerColor cur_value)
        {
            m_screen.DoImmediateAction("SetColorValue", new Common_CharacterCreator.ColorValueSetter(menu_option, cur_value));
        }

        void update_value(string menu_option, int cur_value)
        {
            m_screen.DoImmediateAction("SetValue", new Common_CharacterCreator.SwitchValueSetter(menu_option, cur_value));
        }

        /// <summary>
        /// Reads a shape row and a strength row, maps the shape selection through
        /// CharacterStateConsts.convert_selection_to_array_idx with the given table, and passes
        /// both to set_shape as floats. The second overload takes a CC_LabelMapPair table.
        /// </summary>
        void do_shape_change(string shape_id, string strength_id, int[] array_to_map, Action<float, float> set_shape)
        {
            int color_val = CharacterStateConsts.convert_selection_to_array_idx(m_screen.GetValue<string, int>("GetPayloadById", (shape_id)), array_to_map);
            int strength = m_screen.GetValue<string, int>("GetPayloadById", (strength_id));

            set_shape((float)color_val, (float)strength);
        }
        void do_shape_change(string shape_id, string strength_id, CC_LabelMapPair[] array_to_map, Action<float, float> set_shape)
        {
            int color_val = CharacterStateConsts.convert_selection_to_array_idx(m_screen.GetValue<string, int>("GetPayloadById", (shape_id)), array_to_map);
            int strength = m_screen.GetValue<string, int>("GetPayloadById", (strength_id));

            set_shape((float)color_val, (float)strength);
        }




        /// <summary>
        /// Shows the name rows only in career, fills them from first_name and last_name, and pushes
        /// the same names to the career controls.
        /// </summary>
        IEnumerator set_up_name_entry()
        {
            var career = GSProxy.gameState.GetCareerCompany();
            m_screen.DoImmediateAction("ShowNameEntry", career != null);
            if (career == null)
                yield break;

            m_screen.DoImmediateAction("SetName", new NamePacket("FirstName", first_name));
            m_screen.DoImmediateAction("SetName", new NamePacket("LastName", last_name));

            career.GetCharacterCreatorControls().SetCharacterName(first_name, last_name);

            if (BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.isInstantiated)
            {
                yield return BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.Instance.MaybeUpdateDriverName();
            }
        }


        /// <summary>
        /// Wraps the screen's sprite chooser data for the row; returns null when the screen has
        /// none.
        /// </summary>
        TextureBuilder.TextureBuilder.DecalPanelData get_dpd(string control_id)
        {
            Common_PaintKit.PaintKitSpriteChooserData pkscd = m_screen.GetValue<string, Common_PaintKit.PaintKitSpriteChooserData>("GetSCDById", control_id);
            if (pkscd != null)
            {
                return new TextureBuilder.TextureBuilder.DecalPanelData(pkscd);
            }
            return null;
        }


        /// <summary>
        /// Main refresh: copies the live outfit from the screen into the character state and the
        /// state into the model, then sets the A-button prompt for the row type and applies the
        /// outfit override. Called after each change that may alter the outfit.
        /// </summary>
        void show_appropriate_options_and_update_character()
        {
            get_character_state().outfit_def.CopyOutfitDefinition(m_screen.GetValue<TextureBuilder.TextureBuilder.OutfitDefinition>("GetLiveOutfitDef"));
            get_character_edit_instance().UpdateCharacter(get_character_state());


            if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveColorSwatch") == true)
            {
                m_screen.DoImmediateAction("SetAButtonPrompt", "Set Color");
            }
            else if (m_screen.GetValue<bool>("DoesCurrentSelectionHaveSpriteSelector") == true)
            {
                m_screen.DoImmediateAction("SetAButtonPrompt", "Set Decal");
            }
            else
            {
                m_screen.DoImmediateAction("SetAButtonPrompt", "");
            }
            m_screen.DoImmediateAction("SetOutfitOverride");
        }

        /// <summary>
        /// Polls once per frame until the character manager can provide assets.
        /// </summary>
        IEnumerator wait_for_character_edit_load()
        {
            while (!CharacterManager.CharacterManager.IsReadyToProvideAssets())
            {
                yield return null;
            }
        }

        CharacterState get_character_state()
        {
            return m_character_state;
        }

        ICharacterEditInstance get_character_edit_instance()
        {
            return m_character_edit_instance;
        }

        void init_character_state()
        {
            m_character_state = new CharacterState();
        }

        /// <summary>
        /// Allows preset changes by default. A valid career character replaces the state and allows
        /// them only while it is still the default character.
        /// </summary>
        void load_career_character()
        {
            m_is_allowing_prefab_changes = true;
            if (CareerCharacterState.IsValid())
            {
                m_character_state = CareerCharacterState.GetCharacterState();
                m_is_allowing_prefab_changes = CareerCharacterState.IsDefaultCharacter();
                var career = GSProxy.gameState.GetCareerCompany();
                if (career != null)
                {
                    var creator_controls = career.GetCharacterCreatorControls();
                    first_name = creator_controls.GetCharacterFirstName();
                    last_name = creator_controls.GetCharacterLastName();
                }
            }
        }

        /// <summary>
        /// Builds the model from m_character_state and parents it to the rotator with
        /// worldPositionStays false, so it keeps its local pose relative to the rotator.
        /// </summary>
        void init_character_edit_instances()
        {
            UIGarageScene garage_script = UIGarage.GetGarageUIScript();
            m_character_edit_instance = CharacterManager.CharacterManager.CreateEditCharacter(m_character_state);
            m_character_rotater_object = garage_script.GetCharacterCreatorRotaterPlacement();
            m_character_edit_instance.GetGameObject().transform.SetParent(m_character_rotater_object.transform, false);
            adjust_our_pivot();
        }

        /// <summary>
        /// Immediate zoom to clip time 0.125, used before saving and before snapshots.
        /// </summary>
        void get_camera_zoom_ready()
        {
            set_zoom_level(0.125f, true);
        }

        
        /// <summary>
        /// Restores the starting angle and the snapshot zoom, waits a frame for them to apply,
        /// freezes the animation, then takes the character snapshot.
        /// </summary>
        IEnumerator take_snapshot()
        {
            Vector3 euler = m_character_rotater_object.transform.localEulerAngles;
            euler.y = original_rotation_y;
            m_character_rotater_object.transform.localEulerAngles = euler;
            get_camera_zoom_ready();

            yield return null;

            yield return stop_character_animations();

            UIGarageScene garage_script = UIGarage.GetGarageUIScript();
            yield return garage_script.TakeSnapshot(UIGarageScene.SNAPSHOT_STYLE.CHARACTER);
        }

        /// <summary>
        /// Only for an active model: restarts playback, turns the head after one frame, waits one
        /// second, then freezes the animator by setting its speed to 0.
        /// </summary>
        IEnumerator stop_character_animations()
        {
            GameObject char_instance = m_character_edit_instance.GetGameObject();
            if (char_instance.activeInHierarchy == true)
            {
                Animator anim = char_instance.GetComponent<Animator>();
                anim.playbackTime = 0;
                yield return null;

                m_character_edit_instance.TurnHeadSide();

                yield return new WaitForSeconds(1);
                if (anim != null)
                {
                    anim.speed = 0f;
                }
            }
        }
    }
}
