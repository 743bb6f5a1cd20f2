/*
 * Declares an empty singleton class; it adds no members itself.
 */
using UnityEngine;
using DORNEMEX.Utility;
using DORNEMEX.Types;

namespace DORNEMEX.Globals 
{
	public class TimeConfigurator : Singleton<TimeConfigurator>
	{
	}
}
