/*
 * Shows the starting grid position of player 0's car for a heat-mode stage as a one-based ordinal.
 * On each enable the text is hidden first. When heats are enabled, the stage is either the fixed
 * sequence index of the type or, with the search flag, the last stage of that type in which any
 * player participates. The text appears whenever a stage index of zero or more is found, whether
 * or not that stage has run yet.
 */
using UnityEngine;
using TMPro;

public class VSHMStagePlayerStartingPosDisplay : MonoBehaviour
{
    [SerializeField] HeatRules.SimpleStageType  m_stageType;    ///< which set of stages to inspect
    [SerializeField] int                        m_stageSequence;///< index within the list of stages
    [SerializeField] bool                       m_useNextStagePlayerIsParticipatingIn;  // used for the main where we don't know what stage the player will be participating in
    [SerializeField] TextMeshProUGUI            m_text;         // optional text
    
    static int get_player_car ()
    {
        return DORNEMEXGameMaster.GetGlobal().GetPlayerCar ( 0 );
    }

    void set_text_enabled ( bool e )
    {
        Overlay.OverlayHelper.SafeMonoBehaviourSetEnabled ( m_text, e );
    }

    void set_text_string ( string t )
    {
        if ( m_text != null )
            m_text.text = t;
    }

    void init ()
    {
        set_text_enabled ( false );
    }

    void OnEnable ()
    {
        init();
        
        if ( DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled() ) {
            int             stage_idx = -1;

            if ( m_useNextStagePlayerIsParticipatingIn ) {
                // search backwards
                int     num_stages = DORNEMEX.HeatHelper.GetNumberOfStagesByType ( m_stageType );
                // Searching from the end picks the latest sequence with a participant. For
                // example, with mains 0 to 2 and players in mains 1 and 2, main 2 is chosen. If
                // none match, stage_idx stays -1.
                for ( int stage_seq = num_stages - 1; stage_seq >= 0; --stage_seq ) {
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

            if ( stage_idx >= 0 ) {
                set_text_enabled ( true );
                // The engine's position is zero-based, so +1 turns grid slot 0 into place 1.
                int     pos = PhysDLL.HMGetStageStartingPositionForCar ( stage_idx, get_player_car() ) + 1;
                set_text_string ( DORNEMEX.Utility.StringUtil.MakeOrdinalString ( pos ) );
            }
        }
    }
}
