/*
 * Carries the driver-selection result: the handler action that ends the screen and, on accept, the
 * chosen follow-up, FORWARD or STORE.
 */
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_DriverSelection
{
	public class Common_DriverSelectionReturn : HandlerReturn
	{
		public enum ReturnValue
		{
			NONE = 0,
			BACK = 1,
			FORWARD = 2,
			STORE = 3,
			PAINTKIT_EDITOR = 4,
			OUTFIT_EDITOR = 5,
		}

		public ReturnValue selection;
		public PersonaId selected_persona_id;

		public Common_DriverSelectionReturn(HandlerAction action_to_exit) : base(action_to_exit)
		{
		}
	}
}
