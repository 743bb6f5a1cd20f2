/*
 * On Start, deactivates the two serialized tracker objects when Policy.IsReleaseBuild() returns
 * true, and otherwise leaves them as they are.
 */
using UnityEngine;



namespace DORNEMEX {

public class DORNEMEXTrackerDisabler : MonoBehaviour
{
    
    

    //
    // Methods
    //

    bool should_disable()
    {
        return Policy.IsReleaseBuild();
    }



    void Start()
    {
        if (should_disable())
        {
            // Either reference may be left unassigned in the inspector, and an unset one is
            // skipped.
            if ( m_fpsTracker != null )
            {
                m_fpsTracker.SetActive(false);
            }
            if ( m_memTracker != null )
            {
                m_memTracker.SetActive(false);
            }
        }
    }

    
    
    
    // Fields
    
    
    [SerializeField]
    private GameObject m_fpsTracker;

    
    
    [SerializeField]
    private GameObject m_memTracker;
}

}
