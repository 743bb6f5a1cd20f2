/*
 * Every frame, labels the button with clip navigation text while the replay is a highlight, and
 * with start and finish text otherwise.
 */
using UnityEngine;
using TMPro;
using DORNEMEX;

public class VSButtonJump : MonoBehaviour
{
	TextMeshProUGUI m_button_text;


	void Start()
	{
		m_button_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "ButtonText");
	}
	// Update is called once per frame
	void Update()
	{
		m_button_text.text = DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().ReplayIsHighlight() ? "Prev / Next Clip" : "Start / Finish";

	}
}
