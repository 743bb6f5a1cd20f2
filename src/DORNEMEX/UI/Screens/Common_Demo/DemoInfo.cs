/*
 * Serializable record of a persona, event info and an integer speed rating, with no behavior of
 * its own.
 */
using System;
using DORNEMEX.CharacterManager;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.UI;
using static DORNEMEX.Util;


namespace DORNEMEX.UI.Screens.Common_Demo
{
	[Serializable]
	public class DemoInfo
	{
		public Persona persona;
		public EventInfo eventInfo;
		public int speedRating;
	}
}
