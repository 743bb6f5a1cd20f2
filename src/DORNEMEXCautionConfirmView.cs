/*
 * Applies whatever title, message and back-button state a presenter passes in to Inspector-wired
 * UI parts. It keeps no state of its own.
 */
using TMPro;
using UnityEngine;

public class DORNEMEXCautionConfirmView : MonoBehaviour
{
	[SerializeField]
	private GameObject m_root;

	[SerializeField]
	private TextMeshProUGUI m_title_text;

	[SerializeField]
	private TextMeshProUGUI m_msg_text;

	[SerializeField]
	private GameObject m_back_button;

	public void SetTitle(string title_str)
	{
		m_title_text.text = title_str;
	}

	public void SetMsg(string msg_str)
	{
		m_msg_text.text = msg_str;
	}

	/// <summary>
	/// The activeSelf checks mean repeated calls never call SetActive again.
	/// </summary>
	public void DisableBackButton()
	{
		if (m_back_button.activeSelf)
		{
			m_back_button.SetActive(false);
		}
	}

	public void EnableBackButton()
	{
		if (!m_back_button.activeSelf)
		{
			m_back_button.SetActive(true);
		}
	}

	public GameObject GetRoot()
	{
		return m_root;
	}
}
