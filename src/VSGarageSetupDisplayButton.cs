/*
 * Shows the Root child only when the garage setup manager reports more than one setup to choose
 * from; the check runs once in Awake.
 */
using DORNEMEX;
using UnityEngine;
using UnityEngine.UI;

public class VSGarageSetupDisplayButton : MonoBehaviour
{
    bool                        m_can_choose;

    void Awake ()
    {
        GarageSetupManager   manager = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();

        m_can_choose = manager.AreMultipleSetupsAvailable();
        VSUtil.FindChildComponent<Transform> (gameObject, "Root").gameObject.SetActive (m_can_choose);
    }
}
