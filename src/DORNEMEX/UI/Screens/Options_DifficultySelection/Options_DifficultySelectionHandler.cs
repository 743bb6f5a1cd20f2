/*
 * Runs the difficulty screen. mach_init builds the cards for the Experience given to the
 * constructor. mach_update then polls input each frame until cancel returns HA_BACK_ALT with EXIT,
 * or accept returns HA_ACCEPT with the chosen level. The screen's Experience values are translated
 * into this file's ReturnValue names.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;
using static DORNEMEX.GameState.Settings;

namespace DORNEMEX.UI.Screens.Options_DifficultySelection
{
	public class Options_DifficultySelectionReturn : HandlerReturn
	{
		public Options_DifficultySelectionReturn(HandlerAction action_to_exit) : base(action_to_exit)
		{

		}

		public enum ReturnValue
		{
			CASUAL,
			NORMAL,
			HARD,
			EXPERT,
			ADVANCED,
			EXIT
		};

		public ReturnValue selection;
	}

	public class Options_DifficultySelectionHandler : AMachScreenHandler<Options_DifficultySelectionReturn>
	{
		/// <summary>
		/// The Normal default is overwritten by the constructor.
		/// </summary>
		Experience m_diff_to_init = Experience.Normal;
		
		protected override void mach_init()
		{
			base.mach_init();
			
			// The card list is built during initialization, before any input is polled.
			m_screen.DoImmediateAction("InitializeButtons", m_diff_to_init);
		}
		
		public Options_DifficultySelectionHandler(HandlerAction action_to_enter, Experience diff_selected) : base(typeof(Options_DifficultySelection).ToString(), action_to_enter)
		{
			m_diff_to_init = diff_selected;
		}

		protected override IEnumerator mach_update()
		{
			bool m_should_exit = false;
			while (!m_should_exit)
			{
				// These checks are independent ifs, so several inputs in the same frame all take
				// effect. If cancel and accept arrive together, accept sets its value last and
				// that value is the one kept.
				if (m_input_state.LEFT)
				{
					m_screen.DoImmediateAction("SelectLeft");
				}
				if (m_input_state.RIGHT)
				{
					m_screen.DoImmediateAction("SelectRight");
				}
				if (m_input_state.CANCEL_BTN)
				{
					var ret = new Options_DifficultySelectionReturn(HandlerAction.HA_BACK_ALT);
					ret.selection = Options_DifficultySelectionReturn.ReturnValue.EXIT;
					SetReturnValue(ret);
					m_should_exit = true;
				}
				
				if (m_input_state.ACCEPT_BTN)
				{
					var ret = new Options_DifficultySelectionReturn(HandlerAction.HA_ACCEPT);
					// Skilled maps to HARD. An Experience outside these cases leaves selection at
					// its default, CASUAL.
					switch (m_screen.GetValue<Experience>("GetSelection"))
					{
						case Experience.Casual:
							ret.selection = Options_DifficultySelectionReturn.ReturnValue.CASUAL;
							break;
						case Experience.Normal:
							ret.selection = Options_DifficultySelectionReturn.ReturnValue.NORMAL;
							break;
						case Experience.Skilled:
							ret.selection = Options_DifficultySelectionReturn.ReturnValue.HARD;
							break;
						case Experience.Expert:
							ret.selection = Options_DifficultySelectionReturn.ReturnValue.EXPERT;
							break;
						case Experience.Advanced:
							ret.selection = Options_DifficultySelectionReturn.ReturnValue.ADVANCED;
							break;
					}
					SetReturnValue(ret);
					m_should_exit = true;
				}
				
                yield return null;
			}
		}

		public override Options_DifficultySelectionReturn GetExitValue()
		{
			// selection is not set here, so it keeps its default, CASUAL.
			return new Options_DifficultySelectionReturn(HandlerAction.HA_EXIT);
		}
	}
}
