/*
 * On each enable, shows the child "Root" only when VSChangeSetup.IsGarageButtonActive returns
 * false.
 */
using UnityEngine;

using Overlay;
using DORNEMEX;

public class VSGarageChangeSetupLockedButton : MonoBehaviour
{
	#region Private members

	bool m_can_choose;

	#endregion

	#region Image stuff (black magic)
	void OnEnable()
	{
		m_can_choose = !VSChangeSetup.IsGarageButtonActive();
        
        GameObject button = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
        button.SetActive(m_can_choose);
	}
	#endregion
}
