using DORNEMEX;
using DORNEMEX.GameState;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VSChangeSetup : MonoBehaviour
{
	private GameObject m_root;

	/// <summary>
	/// Competition mode always shows the button. Otherwise it relies on DrivingAidPreset ordering,
	/// with NORMAL and above showing it.
	/// </summary>
	public static bool IsGarageButtonActive()
	{
		if (CompetitionMode.IsCompetitionModeEnabled())
		{
			return true;
		}
		if (GSProxy.playerState.GetSettingsData().drivingAidsPreset >= DrivingAidPreset.NORMAL)
		{
			return true;
		}
		return false;
	}

	private void update_state()
	{
		bool flag = IsGarageButtonActive();
		// Polled every frame because either condition can change at runtime. SetActive is only
		// called when the state actually differs.
		if (flag != m_root.activeSelf)
		{
			m_root.SetActive(flag);
		}
	}

	private void Awake()
	{
		m_root = VSUtil.FindChildComponent<Transform>(base.gameObject, "Root").gameObject;
		update_state();
	}

	private void Update()
	{
		update_state();
	}
}
