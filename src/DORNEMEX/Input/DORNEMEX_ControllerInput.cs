using System.Collections.Generic;

using UnityEngine;

namespace DORNEMEX.Input
{

/// <summary>
/// UI input helper. It reads only player 0, and it is blocked by the global flag or by a
/// non-interactable CanvasGroup.
/// </summary>
public static class DORNEMEX_ControllerInput
{
	// Controller button name to gameplay digital control type
	private static Dictionary<CONTROLLER_BUTTONS, GameDigitalControlType> m_control_dict = new Dictionary<CONTROLLER_BUTTONS, GameDigitalControlType>
	{
		{ CONTROLLER_BUTTONS.ACCEPT, GameDigitalControlType.UI_ACCEPT },
		{ CONTROLLER_BUTTONS.CANCEL, GameDigitalControlType.UI_CANCEL },
		{ CONTROLLER_BUTTONS.ALT1, GameDigitalControlType.UI_ALT_1 },
		{ CONTROLLER_BUTTONS.ALT2, GameDigitalControlType.UI_ALT_2 },
		{ CONTROLLER_BUTTONS.START, GameDigitalControlType.UI_START },
		{ CONTROLLER_BUTTONS.SELECT, GameDigitalControlType.UI_SELECT },
		{ CONTROLLER_BUTTONS.D_PAD_DOWN, GameDigitalControlType.UI_DOWN },
		{ CONTROLLER_BUTTONS.D_PAD_LEFT, GameDigitalControlType.UI_LEFT },
		{ CONTROLLER_BUTTONS.D_PAD_RIGHT, GameDigitalControlType.UI_RIGHT },
		{ CONTROLLER_BUTTONS.D_PAD_UP, GameDigitalControlType.UI_UP },
		{ CONTROLLER_BUTTONS.R_SHOULDER, GameDigitalControlType.UI_NEXT_PAGE },
		{ CONTROLLER_BUTTONS.L_SHOULDER, GameDigitalControlType.UI_PREV_PAGE }
	};

	/// <summary>
	/// A single flag shared by every caller. While it is false, no UI button reports a press.
	/// </summary>
	private static bool m_enable_input = true;

	// Button pressed down on this frame?
	private static bool get_button_down(GameObject who, GameDigitalControlType b)
	{
		return IsGameObjectInteractive(who) && m_enable_input && InputSys.Global().GetPlayerControls(0).ButtonHit(b);
	}

	// Global for ORC and UIController
	public static bool IsInputActive()
	{
		return m_enable_input;
	}

	// Global for ORC and UIController
	public static void SetInputActive(bool enabled)
	{
		m_enable_input = enabled;
	}

	// Is the game object or its parents not set interactable in a CanvasGroup?
	// ORC sets the raycaster to ignore raycasts for an object and its children when it pops a UI element to top.
	public static bool IsGameObjectInteractive(GameObject who)
	{
		// Covers 'who' itself and active ancestors. A non-interactable group anywhere up the chain
		// blocks input, and ignoreParentGroups is not consulted.
		var group_path = who.GetComponentsInParent<CanvasGroup>();	// Will not include children of 'who'

		foreach (var group in group_path)
			if (!group.interactable)
				return false;

		return true;
	}
	
	// Public version, uses CONTROLLER_BUTTONS names
	public static bool GetButtonDown(GameObject who, CONTROLLER_BUTTONS button)
	{
		// Throws KeyNotFoundException for buttons missing from m_control_dict.
		GameDigitalControlType c = m_control_dict[button];
		return get_button_down(who, c);
	}
	
	// Public version that uses GameDigitalControlType directly
	public static bool GetButtonDown(GameObject who, GameDigitalControlType button)
	{
		return get_button_down(who, button);
	}
}
}
