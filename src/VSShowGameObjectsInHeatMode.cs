/*
 * Each time it is enabled, activates the listed objects if the game master reports heats enabled
 * and deactivates them otherwise, skipping null entries.
 */
using UnityEngine;
using DORNEMEX;       // Game Namespace

public class VSShowGameObjectsInHeatMode : MonoBehaviour
{
    [SerializeField] private GameObject[] m_show_these_in_heat_mode;

    void OnEnable()

    {
        for (int i = 0; i < m_show_these_in_heat_mode.Length; i++)
        {
            if(m_show_these_in_heat_mode[i] != null)
                m_show_these_in_heat_mode[i].SetActive(DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled());
        }
    }
}
