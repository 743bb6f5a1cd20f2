/*
 * Defines the save-data contract for memory-card persistence: each savable splits its data into a
 * game-year agnostic part and a year-dependent part, and resets, fetches and loads the two parts
 * separately.
 */
using System.Collections.Generic;

namespace DORNEMEX.Utility.MemCard {
	public enum GameYearDependence
	{
		AGNOSTIC,
		DEPENDENT,

		/// <summary>
		/// MAX equals 2, the number of kinds declared before it.
		/// </summary>
		MAX
	}

	public interface IMemCardSavable
	{
		void ResetSaveDataGameYearAgnostic();
		void ResetSaveDataGameYearDependent();

		object GetSaveDataGameYearAgnostic();
		object GetSaveDataGameYearDependent();

		List<string> GetRequiredUniqueUnlockableIds();

		bool NotifyLoadGameYearAgnostic(object data);
		bool NotifyLoadGameYearDependent(object data);
	}
}
