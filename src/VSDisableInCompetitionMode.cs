/*
 * Deactivates an optional target object at Start when competition mode is enabled; a null target
 * is ignored.
 */
using UnityEngine;
using DORNEMEX;

public class VSDisableInCompetitionMode : MonoBehaviour
{
    [SerializeField] GameObject m_target;


    void Start()
    {
        if( m_target != null && CompetitionMode.IsCompetitionModeEnabled() )
        {
            m_target.SetActive( false );
        }
    }
}
