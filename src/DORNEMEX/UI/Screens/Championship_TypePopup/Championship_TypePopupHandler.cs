/*
 * Drives the season popup. The handler packs its constructor arguments into a
 * Championship_TypeInit and sends it as "SetSeasonCards" during mach_transition_on. It then polls
 * input once per frame until cancel, or acceptance of an enabled season, ends the loop. The result
 * is returned as a Championship_TypePopupReturn: HA_ACCEPT with the SeasonId, or HA_BACK.
 * Accepting a season with no unlocked events plays a sound and shows a blocking notice instead of
 * exiting.
 */
using System.Collections;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.MachUI;

using DORNEMEX.AudioSystem;
namespace DORNEMEX.UI.Screens.Championship_TypePopup
{
	public class Championship_TypePopupReturn : HandlerReturn
	{
		public Championship_TypePopupReturn(HandlerAction action_to_exit) : base(action_to_exit)
		{
		}
		
		public enum ReturnValue
		{
			BACK,
			SEASON_SELECTED,
		};

		/// <summary>
		/// Defaults to BACK. season_selection is only filled when selection is SEASON_SELECTED.
		/// </summary>
		public ReturnValue selection = ReturnValue.BACK;

		public SeasonId season_selection;
	}
	
	/// <summary>
	/// Immutable bundle passed as the single argument of the screen's "SetSeasonCards" action.
	/// </summary>
	public class Championship_TypeInit {
		public readonly LeagueId league_selection;
		public readonly SeasonId season_selection;
		
		public readonly ISeasonList season_list;

		public Championship_TypeInit(LeagueId league, SeasonId season, ISeasonList seasonList) {
			this.league_selection = league;
			this.season_selection = season;
			this.season_list = seasonList;
		}
	}
	
	public class Championship_TypePopupHandler : AMachScreenHandler<Championship_TypePopupReturn>
	{
		SeasonId m_starting_season;
		LeagueId m_league_type;
		
		ISeasonList m_season_list = null;
		bool m_is_popup = false;
		
		protected override bool m_uses_screen_history_system => false;

		protected override bool? override_as_popup(){
			return m_is_popup;
		}
		protected override IEnumerator mach_transition_on() {
			// The cards and track rows are built before the base transition runs.
			yield return m_screen.DoAction("SetSeasonCards", new Championship_TypeInit(m_league_type, m_starting_season, m_season_list));
			yield return base.mach_transition_on();
		}

		public Championship_TypePopupHandler(LeagueId league, SeasonId starting_season, ISeasonList season_list, bool is_popup) : base(typeof(Championship_TypePopup).ToString(), HandlerAction.HA_PRESENT)
		{
			m_league_type = league;
			m_starting_season = starting_season;
			m_season_list = season_list;
			m_is_popup = is_popup;
		}

		protected override IEnumerator mach_update()
		{
			bool m_should_exit = false;
			while (!m_should_exit)
			{
				// Because of the else-if chain, only one input is handled per frame, and UP takes
				// precedence over DOWN, cancel and accept.
				if (m_input_state.UP)
				{
					m_screen.DoImmediateAction("SelectUp");
				}
				else if (m_input_state.DOWN)
				{
					m_screen.DoImmediateAction("SelectDown");
				}
				else if (m_input_state.CANCEL_BTN)
				{
					var ret = new Championship_TypePopupReturn(HandlerAction.HA_BACK);
					ret.selection = Championship_TypePopupReturn.ReturnValue.BACK;
					SetReturnValue(ret);
					m_should_exit = true;
				}
				else if (m_input_state.ACCEPT_BTN)
				{
					// The screen checks whether the season is enabled first, since disabled
					// seasons can be highlighted but must not be returned.
					var check_if_selected_enabled = m_screen.GetValue<bool>("IsSelectedEnabled");
					if (check_if_selected_enabled)
					{
						var ret = new Championship_TypePopupReturn(HandlerAction.HA_ACCEPT);
						ret.selection = Championship_TypePopupReturn.ReturnValue.SEASON_SELECTED;
						ret.season_selection = m_screen.GetValue<SeasonId>("GetSelectedPayload");
						SetReturnValue(ret);
						m_should_exit = true;
					}
					else
					{
						AudioSystem.DORNEMEXAudio.PlayUISound(UISound.Bonk);
						var popup = new BasicPopupHandler(HandlerAction.HA_PRESENT, "Not Available",
							"All events in this season are locked. Please visit the store for more details.",
							"Ok", "", true);
						
						// The prompts are hidden while the notice is open and restored after
						// DoScreen finishes. The loop then continues, so the user stays on the
						// list.
						m_screen.DoImmediateAction("HideButtonPrompts");
						yield return MachUIWindowManager.DoScreen(popup, null);
						m_screen.DoImmediateAction("ShowButtonPrompts");
					}
				}

				// Waits one frame between polls, so a held input is handled at most once per
				// frame.
				yield return null;
			}
		}

		public override Championship_TypePopupReturn GetExitValue()
		{
			// selection keeps its BACK default in this exit value.
			return new Championship_TypePopupReturn(HandlerAction.HA_EXIT);
		}
	}

}
