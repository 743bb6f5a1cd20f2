/*
 * Keyboard implementation that ignores muting and reports every key as neither down nor hit.
 */
using DORNEMEX.Types;

namespace DORNEMEX.Input
{
	public class NullDORNEMEXKeyboard : LazySingleton<NullDORNEMEXKeyboard>, IMGIKeyboard
	{
		void IMGIKeyboard.SetMuted(bool b)
		{
		}

		bool IMGIKeyboard.GetKeyDown(DORNEMEXKeyCode k)
		{
			return false;
		}

		bool IMGIKeyboard.GetKeyHit(DORNEMEXKeyCode k)
		{
			return false;
		}
	}
}
