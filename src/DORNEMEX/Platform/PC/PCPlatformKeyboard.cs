/*
 * Runs a text-input popup as a coroutine and keeps its outcome for GetLastResult. ShowKeyboard
 * creates a fresh result and handler, waits for the window manager to finish the screen, then
 * records either the text or a cancel. CancelKeyboard may run while the popup is open. A null
 * handler field signals that the outcome is already settled.
 */
using DORNEMEX.UI.Screens.Popups.PCTextInputPopup;
using System.Collections;
using MachUIWindowManager = DORNEMEX.UI.MachUI.MachUIWindowManager;

namespace DORNEMEX.Platform.PC {
	public class PCPlatformKeyboard : IPlatformKeyboard {
		PlatformKeyboardResult m_result;
		PCTextInputPopupHandler m_h;

		IEnumerator IPlatformKeyboard.ShowKeyboard(string title, string description, int max_length) {
			m_result = new PlatformKeyboardResult();
			m_h = new PCTextInputPopupHandler(DORNEMEX.UI.MachUI.HandlerAction.HA_CONFIRM,
											title,
											description, max_length);
			yield return MachUIWindowManager.DoScreen(m_h);
			if (m_h == null) {
				// CancelKeyboard already stored the CANCELED result.
				yield break;
			}
			PCTextInputReturn tmp = m_h.GetReturnValue();
			if (tmp.canceled) {
				m_result.exit_state = PlatformKeyboardExitState.CANCELED;
				m_result.text = "";
			} else {
				m_result.exit_state = PlatformKeyboardExitState.ACCEPTED;
				m_result.text = tmp.text;
			}
			// Clearing the handler makes a later CancelKeyboard a no-op, so it cannot overwrite
			// the accepted result.
			m_h = null;
		}

		PlatformKeyboardResult IPlatformKeyboard.GetLastResult() {
			return m_result;
		}

		void IPlatformKeyboard.CancelKeyboard() {
			if (m_h != null) {
				m_h.CancelKeyboard();
				m_h = null;
				m_result.exit_state = PlatformKeyboardExitState.CANCELED;
				m_result.text = "";
			}
		}
	} // PCPlatformKeyboard

} // namespace DORNEMEX.Platform.PC
