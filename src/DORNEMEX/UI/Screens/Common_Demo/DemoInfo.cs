using System;
using Wide;
using DORNEMEX.CharacterManager;
using DORNEMEX.FE.Demo;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using DORNEMEX.Race;
using DORNEMEX.Race.FE;
using DORNEMEX.Listings.Providers;
using DORNEMEX.Types;
using DORNEMEX.UI;
using static DORNEMEX.Util;

using Events = DORNEMEX.Race.Events;

namespace DORNEMEX.UI.Screens.Common_Demo
{
	/// <summary>
	/// Serializable so Unity can store these fields in assets and show them in the inspector.
	/// </summary>
	[Serializable]
	public class DemoInfo
	{
		public Persona persona;
		public EventInfo eventInfo;
		public int speedRating;
	}
}
