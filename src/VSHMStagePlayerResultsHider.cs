using UnityEngine;
using TMPro;

/// <summary>
/// Shows m_results_root only once the chosen stage has been run.
/// </summary>
public class VSHMStagePlayerResultsHider : MonoBehaviour
{
    [SerializeField] HeatRules.SimpleStageType  m_stageType;    ///< which set of stages to inspect
    [SerializeField] int                        m_stageSequence;///< index within the list of stages
    [SerializeField] bool                       m_useFirstStagePlayerParticipatedIn;  ///< use the first stage sequence that the player has participated in
    [SerializeField] GameObject                 m_results_root; ///< the root of an object describing the results

    static int get_player_car ()
    {
        return DORNEMEXGameMaster.GetGlobal().GetPlayerCar ( 0 );
    } 

    void init ()
    {
        Overlay.OverlayHelper.SafeGameObjectSetActive ( m_results_root, false );
    }

    void OnEnable ()
    {
        init();
        
        if ( DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled() ) {
            int             stage_idx = -1;

            // Uses the first stage of the type that any player is in.
            if ( m_useFirstStagePlayerParticipatedIn ) {
                int      num_stages = DORNEMEX.HeatHelper.GetNumberOfStagesByType ( m_stageType );
                for ( int stage_seq = 0; stage_seq < num_stages; ++stage_seq ) {
                    int     inspect_stage = DORNEMEX.HeatHelper.FindStageByTypeAndSequence ( m_stageType, stage_seq );

                    if ( DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage ( inspect_stage ) ) {
                        stage_idx = inspect_stage;
                        break;
                    }
                }
            }
            else {
                stage_idx = DORNEMEX.HeatHelper.FindStageByTypeAndSequence ( m_stageType, m_stageSequence );
            }

            // did we find the requested stage?
            int pending_stage = PhysDLL.HMGetPendingStageIdx();


            // The pending stage being later means this stage has been run; a stage that is not
            // found stays hidden.
            if ( stage_idx >= 0 && pending_stage > stage_idx ) {
                Overlay.OverlayHelper.SafeGameObjectSetActive ( m_results_root, true );
            }
        }
    }
}
