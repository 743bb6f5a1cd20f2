/*
 * On Awake, labels the restart button by whether the game is in season mode. SetRestartEvent can
 * overwrite that text later, and GetRoot hands out the root object.
 */
using TMPro;
using UnityEngine;

public class DORNEMEXEventEndView : MonoBehaviour
{
	[SerializeField]
	private GameObject m_root;

	[SerializeField]
	private TextMeshProUGUI m_restart_event_text;

	private void Awake()
	{
		m_restart_event_text.text = ((!DORNEMEX.GameState.GSProxy.IsSeasonMode()) ? "Race Again" : "Restart Event");
	}

	public void SetRestartEvent(string restart_str)
	{
		m_restart_event_text.text = restart_str;
	}

	public GameObject GetRoot()
	{
		return m_root;
	}
}
