/*
 * A horizontal difficulty picker that shows the settings the highlighted Experience level would
 * start with. The handler sends "InitializeButtons" with the current level, and init_buttons
 * builds five cards, preselects the matching one and fills the table. Each left or right move
 * rebuilds the table from fresh defaults for the new selection. Those defaults include game
 * settings, a reset addenda, the derived driving settings and the track settings, turned into text
 * through label arrays indexed by enum value. Rows the policy or the aid asset marks as not user
 * facing are shown first and then hidden, so that order matters.
 */
using System.Collections;
using DORNEMEX.UI.Screens.Options_DrivingSettings;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using static DORNEMEX.GameState.TrackSettings;
using DORNEMEX.UI.Screens.Options_AdjustSettings;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace DORNEMEX.UI.Screens.Options_DifficultySelection
{
	public class Options_DifficultySelection : MachUI.AMachScreen
	{
		[SerializeField]
		private MachExperienceHorizontalListController m_list_controller = null;

		[SerializeField]
		private Sprite m_casual_logo = null;

		[SerializeField]
		private Sprite m_normal_logo = null;

		[SerializeField]
		private Sprite m_hard_logo = null;

		[SerializeField]
		private Sprite m_skilled_logo = null;

		[SerializeField]
		private Sprite m_expert_logo = null;

		[SerializeField]
		private TextMeshProUGUI m_transmission = null;

		[SerializeField]
		private TextMeshProUGUI m_anti_lock_brakes = null;

		[SerializeField]
		private TextMeshProUGUI m_car_hats = null;

		[SerializeField]
		private TextMeshProUGUI m_ai_difficulty = null;

		[SerializeField]
		private TextMeshProUGUI m_damage = null;

		[SerializeField]
		private TextMeshProUGUI m_race_length = null;

		[SerializeField]
		private TextMeshProUGUI m_flags = null;

		[SerializeField]
		private TextMeshProUGUI m_driving_aids_title = null;

		[SerializeField]
		private TextMeshProUGUI[] m_driving_aid_label = null;

		[SerializeField]
		private TextMeshProUGUI[] m_driving_aid_val = null;

		[SerializeField]
		private TextMeshProUGUI m_skill_range = null;

		[SerializeField]
		private TextMeshProUGUI m_stability = null;

		[SerializeField]
		private TextMeshProUGUI m_recovery = null;

		[SerializeField]
		private TextMeshProUGUI m_starting_grid_spread = null;

		[SerializeField]
		private TextMeshProUGUI m_mechanical_failures = null;

		[SerializeField]
		private TextMeshProUGUI m_impact_forces = null;

		[SerializeField]
		private GameObject[] m_visual_els = null;

		[SerializeField]
		private GameObject m_transmission_obj = null;

		[SerializeField]
		private GameObject m_brake_smoothing_obj = null;

		[SerializeField]
		private GameObject m_impact_forces_obj = null;

		[SerializeField]
		private GameObject m_mechanical_failures_obj = null;

		[SerializeField]
		private UIDrivingAidsAsset m_uad = null;
		
		
		private void select_left() {
			m_list_controller.SelectLeft();
			update_data_table();
		}

		private void select_right() {
			m_list_controller.SelectRight();
			update_data_table();
		}

		private IEnumerator on_interact() {
			yield return m_list_controller.Interact();
		}

		private Experience get_selection() {
			return m_list_controller.GetSelectedPayload<Experience>();
		}

		/// <summary>
		/// Filled by init_buttons, which replaces the list on every call.
		/// </summary>
		private List<MachExperienceListDataElement> data_list = null;
		
		private MachExperienceListDataElement make_experience_card_data(Sprite difficulty_icon, string title, Experience payload) {
			MachExperienceListDataElement d = new MachExperienceListDataElement(title, "", difficulty_icon);
			d.SetPayload<Experience>(payload);
			return d;
		}

		private void init_buttons(Experience exp)
		{
			data_list = new List<MachExperienceListDataElement>();
			
			// The list order is Casual, Normal, Skilled, Expert, Advanced, and the index lookups
			// below rely on it. Each title is the enum name.
			data_list.Add(make_experience_card_data(m_casual_logo, Experience.Casual.ToString(), Experience.Casual));
			data_list.Add(make_experience_card_data(m_normal_logo, Experience.Normal.ToString(), Experience.Normal));
			data_list.Add(make_experience_card_data(m_hard_logo, Experience.Skilled.ToString(), Experience.Skilled));
			data_list.Add(make_experience_card_data(m_skilled_logo, Experience.Expert.ToString(), Experience.Expert));
			data_list.Add(make_experience_card_data(m_expert_logo, Experience.Advanced.ToString(), Experience.Advanced));
			
			//Default select normal
			string default_selected_id = data_list[1].GetId();
			
			// Normal, and any level not tested here, keeps index 1. The other four levels map to
			// their positions; for example, Expert selects data_list[3].
			if (exp == Experience.Casual)
			{
				default_selected_id = data_list[0].GetId();
			}
			else if (exp == Experience.Skilled)
			{
				default_selected_id = data_list[2].GetId();
			}
			else if (exp == Experience.Expert)
			{
				default_selected_id = data_list[3].GetId();
			}
			else if (exp == Experience.Advanced)
			{
				default_selected_id = data_list[4].GetId();
			}
			
			// Initialize must run before update_data_table, because the table reads the
			// controller's selected payload.
			m_list_controller.Initialize(data_list, m_visual_els, default_selected_id, m_anim_system);
			update_data_table();
		}

		private void update_data_table()
		{
			Experience data_table_exp = get_selection();
			// The defaults are built fresh on every call for the highlighted level.
			DORNEMEX.GameState.Settings.Data difficulty_defaults = Defaults.MakeDefaults(data_table_exp);
			SettingsAddenda.Patch1Data addenda = new SettingsAddenda.Patch1Data();
			// The new addenda is reset before DrivingSettings is derived from it.
			addenda.Reset();
			DrivingSettings def_gs = DrivingSettings.GetDrivingSettingsFromSettings(difficulty_defaults, addenda);
			DORNEMEX.GameState.TrackSettings.Data track_settings = DORNEMEX.GameState.TrackSettingsDefaults.MakeDefaults(data_table_exp);
			// Only the first player's settings are shown.
			PerPlayerSettings player_settings = difficulty_defaults.perPlayerSettings[0];
			// Automatic transmission uses label 0 and manual uses label 1.
			m_transmission.text = Options_AdjustSettingsConstants.TRANSMISSION_LABELS[player_settings.automaticTransmission ? 0 : 1];
			// Enum values cast to int index the label arrays directly, so each array needs one
			// entry per enum value.
			m_anti_lock_brakes.text = Options_AdjustSettingsConstants.ANTILOCK_BRAKES_LABELS[(int)player_settings.absBraking];
			m_car_hats.text = Options_AdjustSettingsConstants.CARHAT_LABELS[(int)difficulty_defaults.carHats];
			var ai_settings_list = TrackSettingsConfig.GetAvailableAIFactors();
			
			// aiFactor is used as an index into the list of available factors, so that list must
			// follow the enum order.
			m_ai_difficulty.text = ai_settings_list[(int)track_settings.aiFactor].displayText;
			if (track_settings.aiFactor == TrackSettingsConfig.AIFactorType.CUSTOM)
			{
				m_ai_difficulty.text += " (" + track_settings.custom_ai + ")";//We want this otherwise it isnt helpful if someone wants to check the value
			}

			m_damage.text = Options_AdjustSettingsConstants.DAMAGE_LABELS[(int)track_settings.damage];
			
			var race_length_list = TrackSettingsConfig.GetAvailableRaceLengths();
			// A linear search by value. If nothing matches, the text keeps whatever the previous
			// selection put there.
			for (int i = 0; i < race_length_list.Count; i++)
			{
				if (race_length_list[i].t == track_settings.raceLength)
				{
					m_race_length.text = race_length_list[i].displayText;
				}
			}
			
			var flags_list = TrackSettingsConfig.GetAvailableFlagSettings();
			// Same search as for race length. An unmatched flag setting also leaves the old text
			// in place.
			for (int i = 0; i < flags_list.Count; i++)
			{
				if (flags_list[i].t == track_settings.flag)
				{
					m_flags.text = flags_list[i].displayText;
				}
			}
			
			//Driving Aids
			m_driving_aids_title.text = "DRIVING AIDS - " + DrivingAidHelper.GetPresetFriendlyName(def_gs.drivingAidPreset);
			
			// Every aid row is switched on and filled. The aid's int value indexes both the label
			// array and the value array.
			DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist(
				(aid) =>
				{
					int lidx = (int)aid;
					// The penalty comes from the preset chosen by the derived driving settings and
					// is shown in percent steps.
					float penalty = m_uad.GetPresetData(def_gs.drivingAidPreset).Get(aid);
		            
					// Rows are reactivated on each call, and disable_nonpresented_options may hide
					// them again right after.
					m_driving_aid_label[lidx].transform.parent.gameObject.SetActive(true);
					m_driving_aid_label[lidx].text = DrivingAidHelper.GetDrivingAidFriendlyName(aid);
					m_driving_aid_val[lidx].text = DrivingSettings.ConvertPercentToPercentStep(penalty);
				}
			);
			
			disable_nonpresented_options();//Note this overrides driving aids sometimes
			
			// The AI rows are filled from the derived driving settings through enum-indexed label
			// arrays.
			m_skill_range.text = Options_DrivingSettingsConstants.SKILL_RANGE_LABELS[(int)def_gs.aiPackSpread];
			m_stability.text = Options_DrivingSettingsConstants.STABILITY_LABELS[(int)def_gs.aiStability];
			m_recovery.text = Options_DrivingSettingsConstants.RECOVERY_LABELS[(int)def_gs.aiRecovery];
			m_starting_grid_spread.text = Options_DrivingSettingsConstants.STARTING_GRID_SPREAD_LABELS[(int)def_gs.aiStartingGridSpread];
			m_mechanical_failures.text = Options_DrivingSettingsConstants.MECHANICAL_FAILURES_LABELS[(int)def_gs.aiMechanicalFailures];
			m_impact_forces.text = Options_DrivingSettingsConstants.IMPACT_FORCES_LABELS[(int)def_gs.aiImpactForces];
		}
		
		/// <summary>
		/// Each optional row is hidden only when its policy check says it is not presented and its
		/// object reference is set, so unassigned references are skipped.
		/// </summary>
		private void disable_nonpresented_options()
		{
			//Driving Aids that are not user adjustable
			if (!DORNEMEX.Policy.IsTransmissionPresentedAsUserFacingOption() && m_transmission_obj != null)
				m_transmission_obj.SetActive(false);
			if (!DORNEMEX.Policy.IsBrakeSmoothingPresentedAsUserFacingOption() && m_brake_smoothing_obj != null)
				m_brake_smoothing_obj.SetActive(false);
			if (!DORNEMEX.Policy.IsImpactForcesPresentedAsUserFacingOption() && m_impact_forces_obj != null)
				m_impact_forces_obj.SetActive(false);
			
			// Aids that the asset reports as not user adjustable have their label's parent row
			// hidden.
			DrivingAidHelper.ForAllNonUserAdjustableDrivingAids(
                m_uad, 
                (aid) =>
                {
                    int lidx = (int) aid;
                    m_driving_aid_label[lidx].transform.parent.gameObject.SetActive(false);
                }
            );
			if (!DORNEMEX.Policy.IsMechanicalFailuresPresentedAsUserFacingOption() && m_mechanical_failures_obj != null)
				m_mechanical_failures_obj.SetActive(false);
		}

		protected override void mach_init()
		{
			// "InitializeButtons" must arrive before the other messages, because they all use the
			// list that it builds.
			m_msg_handler_registry.RegisterImmediateAction<Experience>("InitializeButtons", init_buttons);
			m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
			m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
			m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
			m_msg_handler_registry.RegisterRequest<Experience>("GetSelection", get_selection);
		}
	}
}
