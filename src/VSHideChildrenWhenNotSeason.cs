/*
 * On enable, shows the direct children only when the game has season standings and hides them
 * otherwise. The check is not repeated until the next enable.
 */
using UnityEngine;
using TMPro;

public class VSHideChildrenWhenNotSeason : MonoBehaviour
{
    void set_hidden_based_on_state ()
    {
        Overlay.ISeasonStandingState    state = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
        Transform                       tx = transform;
        int                             num_children = tx.childCount;
        
        // The standings state is queried again for each child rather than once before the loop.
        for ( int i = 0; i < num_children; ++i )
            tx.GetChild(i).gameObject.SetActive ( state.HasSeasonStandings() );
    }

    void Awake ()
    {
    }

    void OnEnable ()
    {
        set_hidden_based_on_state();
    }
}
