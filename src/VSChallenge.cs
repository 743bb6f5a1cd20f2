/*
 * Sets up a challenge result screen when enabled, choosing success or failure body and button text
 * from the active scenario's result check. When the app runs as the game project, it also shows
 * the current scenario's friendly name as the header. The icon is shown only for a sponsored pack.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VSChallenge : MonoBehaviour
{
	[SerializeField]
	private Image m_challenge_icon;

	[SerializeField]
	private TextMeshProUGUI m_header_text;

	[SerializeField]
	private TextMeshProUGUI m_body_text;

	[SerializeField]
	private TextMeshProUGUI m_primary_action_text;

	[SerializeField]
	private string m_challenge_success_str;

	[SerializeField]
	private string m_challenge_fail_str;

	[SerializeField]
	private string m_primary_action_success_str;

	[SerializeField]
	private string m_primary_action_fail_str;
	public static bool DidPassChallenge()
	{
		// With no scenario set, the result counts as a failure, so the failure strings are shown.
		bool result = false;
		DORNEMEXScenario scenario = DORNEMEXOptionsHub.GetGlobal().GetScenario();
		if (scenario != null)
		{
			result = scenario.CheckResult();
		}
		return result;
	}

	private static Sprite get_sprite(ScenarioDisplayInfo.SpriteType s)
	{
		return null;
	}

	private void OnEnable()
	{
		if (DidPassChallenge())
		{
			m_body_text.text = m_challenge_success_str;
			m_primary_action_text.text = m_primary_action_success_str;
		}
		else
		{
			m_body_text.text = m_challenge_fail_str;
			m_primary_action_text.text = m_primary_action_fail_str;
		}
		// Outside the game project run mode, the header and icon keep whatever the scene set.
		if (DORNEMEX.Globals.AppManager.AppRunModeIsGameProject())
		{
			IScenarioManager scenarioManager = GSProxy.gameState.GetScenarioManager();
			DORNEMEXScenario currentScenario = scenarioManager.GetCurrentScenario();
			if (currentScenario != null)
			{
				m_challenge_icon.gameObject.SetActive(scenarioManager.GetCurrentPack().isSponsored);
				m_challenge_icon.sprite = get_sprite(currentScenario.m_display.titlebarIconType);
				m_header_text.text = currentScenario.m_display.friendlyName;
			}
		}
	}
}
