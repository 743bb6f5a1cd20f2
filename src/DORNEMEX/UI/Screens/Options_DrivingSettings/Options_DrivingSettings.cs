/*
 * Builds and runs an options list for the driving-aid preset, per-aid assist levels, draft effect
 * and AI behaviour, and serves it to the rest of the game only through the message handlers
 * registered in mach_init. The "InitializeButtons" message has to run first: it fills the
 * id-to-aid map, adds every row, takes the custom-aid backup and fills the help table. Every row
 * is addressed by a string id, and the same strings are used to build rows, read them back in
 * get_drivingsettings, write them in set_driving_aids and look up help. Per-aid custom values live
 * in m_backup_driving_aids, so leaving the CUSTOM preset and coming back restores them. While
 * another preset is chosen, the aid rows are locked and show that preset's values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Screens;
using DORNEMEX;
using DORNEMEX.UI;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Screens.Options_DrivingSettings;

namespace DORNEMEX.UI.Screens.Options_DrivingSettings
{
/// <summary>
/// Screen class driven by message names rather than direct calls. Its two public static helpers
/// build the preset and percent nodes whose ids the rest of the class searches for.
/// </summary>
public class Options_DrivingSettings : AMachScreen
{
	/// <summary>
	/// Holds every row. All reads and writes go through it by row id, so an id typed differently in
	/// two places silently addresses nothing.
	/// </summary>
	[SerializeField] MachBasicVerticalListController m_settings_controller = null;
	/// <summary>
	/// show_accept_button tolerates this being unassigned, but the back and default handlers use
	/// their prompts directly, so those two must be assigned in the inspector.
	/// </summary>
	[SerializeField] ButtonPrompt m_accept_button = null;
	[SerializeField] ButtonPrompt m_back_button = null;
	[SerializeField] ButtonPrompt m_default_button = null;
	/// <summary>
	/// Supplies each preset's aid values and decides which aids count as user adjustable, and so
	/// which aid rows stay visible.
	/// </summary>
	[SerializeField] UIDrivingAidsAsset m_uad = null;
	[SerializeField] HelpText m_help_text = null;
	/// <summary>
	/// Each help string below is stored in help_dict during initialisation under the id of the row
	/// it describes.
	/// </summary>
	[SerializeField] [TextArea] string m_driving_aid_preset_help = null;
	[SerializeField] [TextArea] string m_skill_range_help = null;
	[SerializeField] [TextArea] string m_stability_help = null;
	[SerializeField] [TextArea] string m_recovery_help = null;
	[SerializeField] [TextArea] string m_starting_grid_spread_help = null;
	[SerializeField] [TextArea] string m_mechanical_failures_help = null;
	[SerializeField] [TextArea] string m_ai_tire_wear_help = null;
	[SerializeField] [TextArea] string m_ai_fuel_consumption_help = null;
	[SerializeField] [TextArea] string m_driving_assist_help = null;
	[SerializeField] [TextArea] string m_stability_help_help = null;
	[SerializeField] [TextArea] string m_steering_help_help = null;
	[SerializeField] [TextArea] string m_off_throttle_oversteer_help = null;
	[SerializeField] [TextArea] string m_brake_oversteer_help = null;
	[SerializeField] [TextArea] string m_wall_avoidance_help = null;
	[SerializeField] [TextArea] string m_ai_impact_forces_help = null;
	[SerializeField] [TextArea] string m_ai_draft_partners = null;
	[SerializeField] [TextArea] string m_draft_factor_ss_help = null;
	[SerializeField] [TextArea] string m_draft_factor_other_help = null;
	[SerializeField] [TextArea] string m_ai_cars_in_practice_help = null;

	/// <summary>
	/// Maps an aid row's id (the aid's friendly name) back to the aid for every aid that can exist.
	/// It stays null until initialisation, and two aids with the same friendly name would make
	/// Dictionary.Add throw.
	/// </summary>
	Dictionary<string, DrivingAid> m_id_to_aid = null;
	/// <summary>
	/// Row id to help text. Rows with no entry show no help panel.
	/// </summary>
	LiteDictionary<string, string> help_dict = new LiteDictionary<string, string>();
	/// <summary>
	/// Starts true. hide_menu clears it so a later transition-off does not animate the list out a
	/// second time, and show_menu sets it again.
	/// </summary>
	bool m_needs_to_transition_out = true;
	/// <summary>
	/// The player's custom value per aid, kept apart from what the rows show so a non-CUSTOM preset
	/// can overwrite the rows without losing these.
	/// </summary>
	DrivingAidConfiguration m_backup_driving_aids = null;

	/// <summary>
	/// Decides whether the Mechanical Failures row is shown. The row is built and read either way.
	/// </summary>
	private static bool is_mechanical_failures_enabled()
	{
		return Policy.IsMechanicalFailuresPresentedAsUserFacingOption();
	}

	/// <summary>
	/// Aid rows use the aid's friendly name as their id, so this must agree everywhere ids are
	/// built or looked up.
	/// </summary>
	private static string get_driving_aid_id(DrivingAid d)
	{
		return DrivingAidHelper.GetDrivingAidFriendlyName(d);
	}

	/// <summary>
	/// Help text is refreshed after every vertical move so the panel always describes the newly
	/// selected row.
	/// </summary>
	private void select_up()
	{
		m_settings_controller.SelectUp();
		update_help_text();
	}

	private void select_down()
	{
		m_settings_controller.SelectDown();
		update_help_text();
	}

	/// <summary>
	/// Waits for the controller's left-step coroutine to finish before reacting, so the payload
	/// read afterwards is the new value.
	/// </summary>
	private IEnumerator select_left()
	{
		yield return m_settings_controller.SelectLeft();
		driving_aid_updates_and_backups();
	}

	private IEnumerator select_right()
	{
		yield return m_settings_controller.SelectRight();
		driving_aid_updates_and_backups();
	}

	/// <summary>
	/// Runs after a left/right change. A Preset change re-locks or unlocks the aid rows and loads
	/// their values. An aid-row change stores the new fraction in the backup, so it survives a trip
	/// away from CUSTOM. Example: under CUSTOM, stepping an aid row to 0.35 makes the backup hold
	/// 0.35 for that aid. Any other row needs no extra work.
	/// </summary>
	private void driving_aid_updates_and_backups()
	{
		string id = get_current_menu_selection(); //this should be the id of the select specific driving aid
		if (id == "Preset")
		{
			update_driving_aids_enabled();
		}
		else if (m_id_to_aid.ContainsKey(id))
		{
			DrivingAid driving_aid = m_id_to_aid[id]; // if so, get the corresponding driving aid
			// This line assumes the backup is not null, as it is after initialisation or
			// SetDrivingSettings.
			m_backup_driving_aids.Set(driving_aid, get_payload<float>(id)); // and record its value in the backup configuration structure
		}
	}

	/// <summary>
	/// T must match the payload type stored in that row's nodes: DrivingAidPreset for Preset, float
	/// for aid rows, the matching enum for the other rows.
	/// </summary>
	private T get_payload<T>(string id)
	{
		return m_settings_controller.GetPayloadById<T>(id);
	}

	/// <summary>
	/// These concrete-type wrappers exist because the registered requests need non-generic
	/// delegates.
	/// </summary>
	private int get_int_payload_by_id(string id)
	{
		return m_settings_controller.GetPayloadById<int>(id);
	}

	private bool get_bool_payload_by_id(string id)
	{
		return m_settings_controller.GetPayloadById<bool>(id);
	}

	/// <summary>
	/// Collects the current row selections into a fresh DrivingSettings. The customDrivingAids it
	/// returns come from the aid rows only under CUSTOM. Otherwise they come from the backup, so
	/// the player's custom values are kept rather than the active preset's, and they fall back to 0
	/// only when no backup exists. Every aid that can exist is read, hidden rows included, because
	/// initialisation created a row for each.
	/// </summary>
	private DrivingSettings get_drivingsettings()
	{
		DrivingSettings gs = new DrivingSettings();
		{
			DrivingAidPreset preset = get_payload<DrivingAidPreset>("Preset");
			gs.drivingAidPreset = preset;
			gs.customDrivingAids = new DrivingAidConfiguration();
			DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist(
					d =>
					{
						float value;
						if (preset == DrivingAidPreset.CUSTOM)
						{
							value = get_payload<float>(get_driving_aid_id(d));
						}
						else if (m_backup_driving_aids != null)
						{
							value = m_backup_driving_aids.Get(d);
						}
						else
						{
							value = 0.0f;
						}
						gs.customDrivingAids.Set(d, value);
					}
			);
		}
		gs.aiPackSpread = get_payload<PhysType.AIPackSpread>("Skill Range");
		gs.aiStability = get_payload<PhysType.AIStability>("Stability");
		gs.aiRecovery = get_payload<PhysType.AIRecovery>("Recovery Skill");
		gs.aiStartingGridSpread = get_payload<PhysType.AIStartingGridSpread>("Starting Spread");
		gs.aiMechanicalFailures = get_payload<PhysType.AIMechanicalFailures>("Mechanical Failures");
		gs.aiFuelConsumption = get_payload<PhysType.AIFuelConsumption>("Fuel Consumption");
		gs.aiTireWear = get_payload<PhysType.AITireWear>("Tire Wear Effect");
		// The Impact Forces row is built from the player's collision-recovery aid setting and
		// written back here as aiImpactForces.
		gs.aiImpactForces = get_payload<PhysType.PlayerCollisionRecoveryAid>("Impact Forces");
		gs.aiDraftPartnersEnabled = get_bool_payload_by_id("Draft Partners");
		gs.draftSuperSpeedway = get_payload<PhysType.DraftInfluenceFactor>("Super Speedways");
		gs.draftOther = get_payload<PhysType.DraftInfluenceFactor>("Other Tracks");
		gs.aiCarsInPractice = get_payload<DORNEMEX.GameState.Settings.AICarsInPracticeSetting>("AI Cars in Practice");
		return gs;
	}

	/// <summary>
	/// Copies anchors, offsets, pivot, anchored position and size from src onto dst. sizeDelta is
	/// set last, so the final size equals src's.
	/// </summary>
	private static void copy_rect_xf(
		ref RectTransform dst,
		RectTransform src)
	{
		dst.anchoredPosition = src.anchoredPosition;
		dst.anchorMax = src.anchorMax;
		dst.anchorMin = src.anchorMin;
		dst.offsetMax = src.offsetMax;
		dst.offsetMin = src.offsetMin;
		dst.pivot = src.pivot;
		dst.sizeDelta = src.sizeDelta;
	}

	/// <summary>
	/// Enabled and selectable are switched together. Visibility is left alone, so locked aid rows
	/// stay on screen.
	/// </summary>
	private void set_as_selectable(string id)
	{
		m_settings_controller.SetIsEnabledById(id, true);
		m_settings_controller.SetIsSelectableById(id, true);
	}

	private void set_as_not_selectable(string id)
	{
		m_settings_controller.SetIsEnabledById(id, false);
		m_settings_controller.SetIsSelectableById(id, false);
	}

	/// <summary>
	/// Applies the current preset to the user-adjustable aid rows. CUSTOM unlocks them and shows
	/// the backup values. Any other preset locks them and shows that preset's values from m_uad.
	/// The backup must already exist, so initialisation takes it before calling this.
	/// Non-adjustable aid rows are not touched here.
	/// </summary>
	private void update_driving_aids_enabled()
	{
		DrivingAidPreset selected_preset = get_payload<DrivingAidPreset>("Preset");
		bool is_custom = selected_preset == DrivingAidPreset.CUSTOM;
		DrivingAidHelper.ForAllUserAdjustableDrivingAids(
				m_uad,
				d =>
				{
					string id = get_driving_aid_id(d);

					float percent;

					if (is_custom)
					{
						set_as_selectable(id);
						percent = m_backup_driving_aids.Get(d);
					}
					else
					{
						set_as_not_selectable(id);
						percent = m_uad.GetPresetData(selected_preset).Get(d);
					}

					// The stored fraction is turned into the id of the matching step node before
					// it is selected.
					m_settings_controller.SetSubControlSelectedById(id,
							DrivingSettings.ConvertPercentToPercentStep(percent) 
					);
				}
		);
	}

	/// <summary>
	/// Seeds the backup from the player's saved custom aids, so CUSTOM starts at what was last
	/// saved even if another preset is active.
	/// </summary>
	private void backup_custom_driver_aid_values_from_settings()
	{
		DORNEMEX.GameState.Settings.Data settings_data_player_data = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
		m_backup_driving_aids = settings_data_player_data.customDrivingAids.Clone();
	}

	private void backup_custom_driver_aid_values(DrivingSettings gs)
	{
		m_backup_driving_aids = gs.customDrivingAids.Clone();
	}

	/// <summary>
	/// Builds the rows in display order: a Driving Aids header, the Preset row, one percent row per
	/// possible aid, then the Draft Effect and AI Settings groups. It then locks, hides and
	/// attaches help. Each row's initial choice comes from the player's saved settings, except AI
	/// Cars in Practice, which comes from the settings addendum.
	/// </summary>
	private void init_settings_controller()
	{
		m_id_to_aid = new Dictionary<string, DrivingAid>();
		DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist(
				d => m_id_to_aid.Add(get_driving_aid_id(d), d)
		);

		var settingsdata_player = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
		var patch1 = DORNEMEX.GameState.GSProxy.playerState.GetSettingsAddenda().GetSettingsAddendum1Data();

		var data_elements = new List<MachVListSubDataElement>();
	
		data_elements.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("Driving Aids"));
		var driving_aid_preset_nodes = new List<MachVListBasicControlNode>();
		// Adds one node per preset from EASY's integer value up to 4. The cast loop relies on the
		// presets being numbered consecutively.
		for (DrivingAidPreset p = DrivingAidPreset.EASY; (int)p < 5; p = (DrivingAidPreset)((int)p+1))
		{
			driving_aid_preset_nodes.Add( make_driving_aid_preset_control_node(p) );
		}
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Preset", driving_aid_preset_nodes,
				DrivingAidHelper.GetPresetFriendlyName(settingsdata_player.drivingAidsPreset)));

		var percent_steps = new List<MachVListBasicControlNode>();
		// 21 steps give fractions 0, 0.05, … 1.0. This one node list is shared by every aid row.
		for (int i = 0; i < 21; i++)
		{
			// Changinging the percentStep will break the logic setting up the UI
			float percentStep = i*0.05f;
			percent_steps.Add(make_percent_control_node(percentStep));
		}

		// Aid rows start on the values of the player's saved preset, as DrivingAidManager resolves
		// them. update_driving_aids_enabled later replaces them with backup or preset values.
		DrivingAidConfiguration preset_data = DrivingAidManager.GetPresetData(m_uad, settingsdata_player);
		DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist(
				v =>
				{
					float perc = preset_data.Get(v);
					data_elements.Add(MachDataElementUtil.MakeVListSubDataElement(
							get_driving_aid_id(v),
							percent_steps,
							DrivingSettings.ConvertPercentToPercentStep(perc)
					));
				}
		);
		// we need to get access to the settings data related to the driving aids for things
		// to backup the custom settings
		backup_custom_driver_aid_values_from_settings();

		// The enum rows below take node ids from the enum value names, and their initial choice is
		// the saved value's ToString. set_driving_aids selects by the same ToString ids.
		data_elements.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("Draft Effect"));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Super Speedways",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.DraftInfluenceFactor),
				Options_DrivingSettingsConstants.DRAFT_EFFECT_LABELS),
				settingsdata_player.draftFactorSuperSpeedway.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Other Tracks",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.DraftInfluenceFactor),
				Options_DrivingSettingsConstants.DRAFT_EFFECT_LABELS),
				settingsdata_player.draftFactorOther.ToString()));

		data_elements.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("AI Settings"));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Skill Range",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AIPackSpread),
				Options_DrivingSettingsConstants.SKILL_RANGE_LABELS),
				settingsdata_player.aiPackSpread.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Stability",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AIStability),
				Options_DrivingSettingsConstants.STABILITY_LABELS),
				settingsdata_player.aiStability.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Recovery Skill",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AIRecovery),
				Options_DrivingSettingsConstants.RECOVERY_LABELS),
				settingsdata_player.aiRecovery.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Starting Spread",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AIStartingGridSpread),
				Options_DrivingSettingsConstants.STARTING_GRID_SPREAD_LABELS),
				settingsdata_player.aiStartingGridSpread.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Mechanical Failures",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AIMechanicalFailures),
				Options_DrivingSettingsConstants.MECHANICAL_FAILURES_LABELS),
				settingsdata_player.aiMechanicalFailures.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Tire Wear Effect",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AITireWear),
				Options_DrivingSettingsConstants.WEAR_LABELS),
				settingsdata_player.aiTireWear.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Fuel Consumption",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.AIFuelConsumption),
				Options_DrivingSettingsConstants.FUEL_LABELS),
				settingsdata_player.aiFuelConsumption.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Impact Forces",
				MachDataElementUtil.CreateControlNodes(typeof(PhysType.PlayerCollisionRecoveryAid),
				Options_DrivingSettingsConstants.IMPACT_FORCES_LABELS),
				settingsdata_player.playerCollisionRecoveryAid.ToString()));
		// The bool row's ids are the bool ToString forms, which set_driving_aids also uses.
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Draft Partners",
				MachDataElementUtil.CreateBoolControlNodes(Options_DrivingSettingsConstants.ENABLED_LABELS, true),
				settingsdata_player.enableDraftBuddies.ToString()));
		data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("AI Cars in Practice",
				MachDataElementUtil.CreateControlNodes(typeof(DORNEMEX.GameState.Settings.AICarsInPracticeSetting),
				Options_DrivingSettingsConstants.AI_CARS_IN_PRACTICE_LABELS),
				patch1.aiCarsInPractice.ToString()));

		// Index 1 is the Preset row, because index 0 is the Driving Aids header.
		var initial_selection = ((IMachMenuButtonDisplayable)data_elements[1]).GetId();
		m_settings_controller.Initialize(data_elements, initial_selection, m_anim_system);

		update_driving_aids_enabled(); // this updates the is_custom preset within each settngs, between locked and unlocked

		// Check for hidden on non-user-available Driving Aids.
		// We will be passing through all the advanced Driving Aids, but only some will be exposed to the user.
		DrivingAidHelper.ForAllNonUserAdjustableDrivingAids(m_uad,
				d =>
				{
					string id = get_driving_aid_id(d);
					set_as_hidden(id);
				}
		);

		// The row is hidden but still read and written, so its saved value passes through
		// unchanged.
		if (!is_mechanical_failures_enabled())
		{
			set_as_hidden("Mechanical Failures");
		}

		// Setup up help text
		help_dict.Add("Preset", m_driving_aid_preset_help);
		// Keys must equal the row ids used when building the rows, or the help for that row never
		// shows.
		help_dict.Add("Skill Range", m_skill_range_help);
		help_dict.Add("Stability", m_stability_help);
		help_dict.Add("Recovery Skill", m_recovery_help);
		help_dict.Add("Starting Spread", m_starting_grid_spread_help);
		help_dict.Add("Mechanical Failures", m_mechanical_failures_help);
		help_dict.Add("Tire Wear Effect", m_ai_tire_wear_help);
		help_dict.Add("Fuel Consumption", m_ai_fuel_consumption_help);
		help_dict.Add("Impact Forces", m_ai_impact_forces_help);
		help_dict.Add("Draft Partners", m_ai_draft_partners);
		help_dict.Add("Super Speedways", m_draft_factor_ss_help);
		help_dict.Add("Other Tracks", m_draft_factor_other_help);
		help_dict.Add("AI Cars in Practice", m_ai_cars_in_practice_help);
		help_dict.Add(get_driving_aid_id(DrivingAid.DrivingAssist), m_driving_assist_help);
		help_dict.Add(get_driving_aid_id(DrivingAid.StabilityHelp), m_stability_help_help);
		help_dict.Add(get_driving_aid_id(DrivingAid.SteeringHelp), m_steering_help_help);
		help_dict.Add(get_driving_aid_id(DrivingAid.OffThrottleOversteer), m_off_throttle_oversteer_help);
		help_dict.Add(get_driving_aid_id(DrivingAid.BrakeOversteer), m_brake_oversteer_help);
		help_dict.Add(get_driving_aid_id(DrivingAid.WallAvoidance), m_wall_avoidance_help);

		// Shows the help for the initial Preset selection.
		update_help_text();
	}

	private void set_drivingsettings(DrivingSettings gs)
	{
		// Replaces the custom backup with the values from gs first: under CUSTOM the aid rows show
		// the backup, and later preset switches restore these values.
		backup_custom_driver_aid_values(gs);
		set_driving_aids(gs);
	}

	/// <summary>
	/// Selects the preset node by its friendly-name id. Under CUSTOM it also writes gs's aid values
	/// to the adjustable rows. The final update_driving_aids_enabled then sets those rows again
	/// from the backup, which set_drivingsettings has just taken from gs, or from the preset data.
	/// </summary>
	private void set_driving_aids(DrivingSettings gs)
	{
		var selected_preset_node = make_driving_aid_preset_control_node(gs.drivingAidPreset);
		m_settings_controller.SetSubControlSelectedById("Preset", selected_preset_node.id);

		if (gs.drivingAidPreset == DrivingAidPreset.CUSTOM)
		{
			DrivingAidHelper.ForAllUserAdjustableDrivingAids(m_uad,
					d =>
					{
						string id = get_driving_aid_id(d);
						// Builds the step id from the stored fraction. It only finds a node when
						// the value lies on one of the 0.05 steps.
						string selected_val_node_id = make_percent_control_node(gs.customDrivingAids.Get(d)).id;
						m_settings_controller.SetSubControlSelectedById(id, selected_val_node_id);
					}
			);
		}
		m_settings_controller.SetSubControlSelectedById("Skill Range", gs.aiPackSpread.ToString());
		m_settings_controller.SetSubControlSelectedById("Stability", gs.aiStability.ToString());
		m_settings_controller.SetSubControlSelectedById("Recovery Skill", gs.aiRecovery.ToString());
		m_settings_controller.SetSubControlSelectedById("Starting Spread", gs.aiStartingGridSpread.ToString());
		m_settings_controller.SetSubControlSelectedById("Mechanical Failures", gs.aiMechanicalFailures.ToString());
		m_settings_controller.SetSubControlSelectedById("Tire Wear Effect", gs.aiTireWear.ToString());
		m_settings_controller.SetSubControlSelectedById("Fuel Consumption", gs.aiFuelConsumption.ToString());
		m_settings_controller.SetSubControlSelectedById("Impact Forces", gs.aiImpactForces.ToString());
		m_settings_controller.SetSubControlSelectedById("Draft Partners", gs.aiDraftPartnersEnabled.ToString());
		m_settings_controller.SetSubControlSelectedById("Super Speedways", gs.draftSuperSpeedway.ToString());
		m_settings_controller.SetSubControlSelectedById("Other Tracks", gs.draftOther.ToString());
		m_settings_controller.SetSubControlSelectedById("AI Cars in Practice", gs.aiCarsInPractice.ToString());

		update_driving_aids_enabled();
	}

	/// <summary>
	/// Backs the "IsOptionSelectable" request.
	/// </summary>
	private bool is_option_selectable(string id)
	{
		return m_settings_controller.GetIsSelectableById(id);
	}

	/// <summary>
	/// Same effect as set_as_not_selectable. It is registered as the "SetOptionAsDisabled" message.
	/// </summary>
	private void set_as_disabled(string id)
	{
		m_settings_controller.SetIsEnabledById(id, false);
		m_settings_controller.SetIsSelectableById(id, false);
	}

	private void set_as_enabled(string id)
	{
		m_settings_controller.SetIsEnabledById(id, true);
		m_settings_controller.SetIsSelectableById(id, true);
	}

	/// <summary>
	/// Showing a row also re-enables it, and hiding also disables it, so a visible row is never
	/// left locked by these two calls.
	/// </summary>
	private void set_as_visible(string id)
	{
		m_settings_controller.SetIsVisibleById(id, true);
		set_as_enabled(id);
	}

	private void set_as_hidden(string id)
	{
		set_as_disabled(id);
		m_settings_controller.SetIsVisibleById(id, false);
	}

	private string get_current_menu_selection()
	{
		return m_settings_controller.GetCurrentSelectedID();
	}

	/// <summary>
	/// Does nothing when no accept prompt is assigned.
	/// </summary>
	private void show_accept_button(bool show)
	{
		if (m_accept_button != null)
		{
			m_accept_button.gameObject.SetActive(show);
		}
	}
	
	private void show_back_button(bool show)
	{
		m_back_button.gameObject.SetActive(show);
	}
	private void show_default_button(bool show)
	{
		m_default_button.gameObject.SetActive(show);
	}

	/// <summary>
	/// The label uses the enum member's name. A value named X reads "Reset to X Preset Defaults".
	/// </summary>
	private void set_defalut_button(DORNEMEX.GameState.Settings.Experience preset_selected)
	{
		string preset_name = System.Enum.GetName(typeof(DORNEMEX.GameState.Settings.Experience), preset_selected );
		m_default_button.SetButtonPromptText("Reset to " + preset_name + " Preset Defaults");
	}

	/// <summary>
	/// Ids missing from help_dict give null text and hide the panel. The "About" title is produced
	/// only when text exists.
	/// </summary>
	private void update_help_text()
	{
		var id = get_current_menu_selection();
		bool has_help_text = help_dict.TryGetValue(
				id,
				out var help_details);
		m_help_text.SetDisplay(
				has_help_text,
				string.IsNullOrEmpty(help_details) ? "" : $"About {id}",
				help_details,
				m_anim_system);
	}

	/// <summary>
	/// Immediate actions run synchronously, RegisterAction entries are coroutines, and
	/// RegisterRequest entries return values. "UpdateScrollWindow" binds the controller's method
	/// now, so m_settings_controller must be assigned before mach_init runs.
	/// </summary>
	protected override void mach_init()
	{
		this.m_msg_handler_registry.RegisterImmediateAction("InitializeButtons", init_settings_controller);
		this.m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
		this.m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
		this.m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
		this.m_msg_handler_registry.RegisterAction("SelectRight", select_right);
		this.m_msg_handler_registry.RegisterAction("ShowMenu", show_menu);
		this.m_msg_handler_registry.RegisterAction("HideMenu", hide_menu);
		this.m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsDisabled", set_as_disabled);
		this.m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsEnabled", set_as_enabled);
		this.m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsVisible", set_as_visible);
		this.m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsHidden", set_as_hidden);
		this.m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAcceptButton", show_accept_button);
		this.m_msg_handler_registry.RegisterImmediateAction<bool>("ShowBackButton", show_back_button);
		this.m_msg_handler_registry.RegisterImmediateAction<bool>("ShowDefaultButton", show_default_button);
		this.m_msg_handler_registry.RegisterImmediateAction<DORNEMEX.GameState.Settings.Experience>("SetDefaultButton", set_defalut_button);
		this.m_msg_handler_registry.RegisterImmediateAction<DrivingSettings>("SetDrivingSettings", set_drivingsettings);
		this.m_msg_handler_registry.RegisterImmediateAction("UpdateScrollWindow", m_settings_controller.ResetScrollWindow);
		this.m_msg_handler_registry.RegisterRequest<string, bool>("IsOptionSelectable", is_option_selectable);
		this.m_msg_handler_registry.RegisterRequest<string, int>("GetPayloadById", get_int_payload_by_id);
		this.m_msg_handler_registry.RegisterRequest<string, bool>("GetBoolPayloadById", get_bool_payload_by_id);
		this.m_msg_handler_registry.RegisterRequest<DrivingSettings>("GetDrivingSettings", get_drivingsettings);
	}
	
	/// <summary>
	/// Marks the list as shown, so the next transition-off animates it out.
	/// </summary>
	private IEnumerator show_menu()
	{
		yield return mach_transition_on();
		m_needs_to_transition_out = true;
	}

	/// <summary>
	/// After hiding, the flag is cleared so a further transition-off is skipped.
	/// </summary>
	private IEnumerator hide_menu()
	{
		yield return mach_transition_off();
		m_needs_to_transition_out = false;
	}

	protected override IEnumerator mach_transition_on()
	{
		yield return m_settings_controller.TransitionOn();
	}

	/// <summary>
	/// Skips the controller's animation when the list is already off.
	/// </summary>
	protected override IEnumerator mach_transition_off()
	{
		if (m_needs_to_transition_out)
		{
			yield return m_settings_controller.TransitionOff();
		}
		else
		{
			yield break;
		}
	}

	/// <summary>
	/// Id and label are both the preset's friendly name, and the payload is the enum itself, so
	/// get_payload&lt;DrivingAidPreset&gt;("Preset") returns it.
	/// </summary>
	public static MachVListBasicControlNode make_driving_aid_preset_control_node(DrivingAidPreset preset)
	{
		var friendly_name = DrivingAidHelper.GetPresetFriendlyName(preset);
		return new MachVListBasicControlNode(friendly_name, friendly_name, preset);
	}

	/// <summary>
	/// Label and id are the percent as text, while the payload stays a fraction. For 0.25 the id is
	/// "25" and the payload is 0.25.
	/// </summary>
	public static MachVListBasicControlNode make_percent_control_node(float percent)
	{
		string percent_string = (percent * 100.0f).ToString();
		return new MachVListBasicControlNode(percent_string, percent_string, percent);
	}
}

/// <summary>
/// Return type that only passes the exit action to HandlerReturn and adds no state of its own.
/// </summary>
public class Options_DrivingSettingsReturn : HandlerReturn
{
	public Options_DrivingSettingsReturn(HandlerAction action_to_exit) : base(action_to_exit)
	{
	}
}

}
