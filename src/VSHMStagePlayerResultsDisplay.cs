/*
 * Shows how the player did in one heat-mode stage of a chosen type, once that stage is behind the
 * pending stage. On each enable both widgets are hidden, then a stage is picked. It is the first
 * stage of the type with a participating player, the last such stage that already has results, or
 * a fixed sequence index. A past stage then shows either Not Involved, or a result label and the
 * ordinal finishing place of player 0's car.
 */
using UnityEngine;
using TMPro;

public class VSHMStagePlayerResultsDisplay : MonoBehaviour
{
    [SerializeField] HeatRules.SimpleStageType  m_stageType;    ///< which set of stages to inspect
    [SerializeField] int                        m_stageSequence;///< index within the list of stages
    [SerializeField] bool                       m_useFirstStagePlayerParticipatedIn;  ///< use the first stage sequence that the player has participated in
    [SerializeField] bool                       m_useLastStagePlayerParticipatedIn;   ///< use the last stage sequence that the player has participated in

    [SerializeField] TextMeshProUGUI            m_label;        // optional text label, "Qualified for A", "Awaiting A", etc.
    [SerializeField] TextMeshProUGUI            m_text;         // optional text

    /// <summary>
    /// Only player 0's car is read for the place, while participation is tested for any player.
    /// </summary>
    static int get_player_car ()
    {
        return DORNEMEXGameMaster.GetGlobal().GetPlayerCar ( 0 );
    }

    void set_label_enabled ( bool e )
    {
        Overlay.OverlayHelper.SafeMonoBehaviourSetEnabled ( m_label, e );
    }

    void set_text_enabled ( bool e )
    {
        Overlay.OverlayHelper.SafeMonoBehaviourSetEnabled ( m_text, e );
    }

    void set_label_string ( string t )
    {
        if ( m_label != null )
            m_label.text = t;
    }

    void set_text_string ( string t )
    {
        if ( m_text != null )
            m_text.text = t;
    }

    void init ()
    {
        set_label_enabled ( false );
        set_text_enabled ( false );
    }

    void OnEnable ()
    {
        init();
        
        if ( DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled() ) {
            int             stage_idx = -1;
            bool            participated = false;

            // When both search flags are set, the first-stage search wins and the last-stage flag
            // is ignored.
            if ( m_useFirstStagePlayerParticipatedIn ) {
                int      num_stages = DORNEMEX.HeatHelper.GetNumberOfStagesByType ( m_stageType );
                for ( int stage_seq = 0; stage_seq < num_stages; ++stage_seq ) {
                    int     inspect_stage = DORNEMEX.HeatHelper.FindStageByTypeAndSequence ( m_stageType, stage_seq );

                    if ( DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage ( inspect_stage ) ) {
                        stage_idx = inspect_stage;
                        participated = true;
                        break;
                    }
                }
            }
            else if ( m_useLastStagePlayerParticipatedIn ) {
                // search backwards
                int     num_stages = DORNEMEX.HeatHelper.GetNumberOfStagesByType ( m_stageType );
                for ( int stage_seq = num_stages - 1; stage_seq >= 0; --stage_seq ) {
                    int     inspect_stage = DORNEMEX.HeatHelper.FindStageByTypeAndSequence ( m_stageType, stage_seq );

                    // The backward search also requires recorded results, unlike the forward
                    // search, which checks only participation.
                    if ( PhysDLL.HMStageHasResults ( inspect_stage )
                         && DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage ( inspect_stage ) ) {
                        stage_idx = inspect_stage;
                        participated = true;
                        break;
                    }
                }
            }
            else {
                // participated stays false when no player is in this stage, which leads to the Not
                // Involved label below.
                stage_idx = DORNEMEX.HeatHelper.FindStageByTypeAndSequence ( m_stageType, m_stageSequence );

                if ( DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage ( stage_idx ) ) {
                    participated = true;
                }
            }

            // did we find the requested stage?
            int pending_stage = PhysDLL.HMGetPendingStageIdx();
            
            // Only stages strictly before the pending one are shown: stage 3 shows with pending
            // stage 4 but not with pending stage 3. A stage_idx of -1 from a failed search shows
            // nothing.
            if ( stage_idx >= 0 && pending_stage > stage_idx ) {
                set_label_enabled ( true );

                if ( participated ) {
                    // Main stages get "<stage name> Result"; every other type gets "Placed".
                    set_label_string ( m_stageType == HeatRules.SimpleStageType.MAIN ? $"{DORNEMEX.HeatHelper.GetStageName(stage_idx)} Result" : "Placed" );

                    set_text_enabled ( true );

                    // The stage result is zero-based, so a result of 0 is formatted as place 1.
                    int     pos = PhysDLL.HMGetStageResultForCar ( stage_idx, get_player_car() ) + 1;
                    set_text_string ( DORNEMEX.Utility.StringUtil.MakeOrdinalString ( pos ) );
                }
                else {
                    set_label_string ( "Not Involved" );
                }
            }
        }
    }
}
