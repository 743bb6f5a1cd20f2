/*
 * Base for mode runners: subclasses supply Run as an iterator, and DoScreen or DoRunner start a
 * screen handler's or nested runner's Run as a named coroutine and return its Unity Coroutine for
 * yielding.
 */
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.Screens;
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI {
	public abstract class AModeRunner  : IModeRunner {

		public abstract IEnumerator Run();

		protected Coroutine DoScreen(IScreenHandler handler) {
			DORNEMEXCoroutine<IScreenHandler> ret = DORNEMEXCoroutine<IScreenHandler>.Start(handler.ToString(), handler.Run() );
			return (ret.theCoroutine);
		}

		protected Coroutine DoRunner(IModeRunner runner) {
			DORNEMEXCoroutine<IModeRunner> ret = DORNEMEXCoroutine<IModeRunner>.Start(runner.ToString(), runner.Run() );
			return (ret.theCoroutine);
		}

	}
}
