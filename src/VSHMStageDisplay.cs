using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// One panel in the race-flow list for stage m_stageSequence of m_stageType. It is coloured as
/// past, current or future and highlighted when a player takes part.
/// </summary>
public class VSHMStageDisplay : MonoBehaviour
{
    [SerializeField] HeatRules.SimpleStageType  m_stageType;    ///< which set of stages to inspect
    [SerializeField] int                        m_stageSequence;///< index within the list of stages
    [SerializeField] bool                       m_useShortName; // if true, use HeatHelper.GetStageShortName
    [SerializeField] bool                       m_onlyHighlightWhenThisIsTheActiveEvent;// use for qualify highlights and main1
    
    [SerializeField] TextMeshProUGUI            m_text;         // optional text component
    [SerializeField] Image                      m_participatedImage;    // optional image that is enabled if we participate in this heat
    [SerializeField] GameObject                 m_background_container;

    int     m_my_stage;

    // return the stage index or -1
    static int find_stage ( HeatRules.SimpleStageType t, int seq ) {    
        return DORNEMEX.HeatHelper.FindStageByTypeAndSequence(t, seq);
    }

    // return true if this heat is in the past
    bool panel_is_in_the_past () {
        int     pending_stage = PhysDLL.HMGetPendingStageIdx();
        
        // A panel counts as past only when the pending stage is later and of a different type, so
        // it stays current while any stage of its type is pending.
        return pending_stage > m_my_stage && !( DORNEMEX.HeatHelper.GetSimpleStageType(pending_stage) == m_stageType );
    }

    bool panel_is_current () {
        // Current means the pending stage has this panel's type, not that it is this exact stage.
        return DORNEMEX.HeatHelper.GetSimpleStageType(PhysDLL.HMGetPendingStageIdx()) == m_stageType;
    }

    static Color get_text_color ( bool selected ) {
        return selected ? MachStyleSupplier.raceflowPanelTextSelected : MachStyleSupplier.raceflowPanelTextDeselected;
    }

    static Color get_past_text_color ( bool selected ) {
        return selected ? MachStyleSupplier.raceflowPanelTextPastSelected : MachStyleSupplier.raceflowPanelTextPastDeselected;
    }

    static Color get_future_text_color () {
        return MachStyleSupplier.raceflowPanelTextFuture;
    }

    void set_text_enabled ( bool e )
    {
        Overlay.OverlayHelper.SafeMonoBehaviourSetEnabled ( m_text, e );
    }

    void set_image_enabled ( bool e )
    {
        Overlay.OverlayHelper.SafeGameObjectSetActive ( m_background_container, e );
    }

    void set_image_color ( Color c )
    {
        if ( m_participatedImage != null )
            m_participatedImage.color = c;
    }

    void set_text_color ( Color c )
    {
        if ( m_text != null )
            m_text.color = c;
    }

    void set_all_enabled ( bool e ) {
        set_text_enabled ( e );
        set_image_enabled ( e );
    }

    /// <summary>
    /// Resets to the deselected colour with no highlight; the text stays visible only when heats
    /// are enabled.
    /// </summary>
    void init ()
    {
        bool        are_heats_enabled = DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled();
        
        set_text_color ( get_text_color(false));
        set_text_enabled ( are_heats_enabled );
        set_image_enabled ( false );
    }

    void OnEnable ()
    {
        init();

        // did we find our heat?
        if ( PhysDLL.HMHeatsAreActive() ) {
            // find the stage in question
            m_my_stage = find_stage ( m_stageType, m_stageSequence );
            // Panels whose sequence is beyond the number of stages of this type deactivate their
            // own GameObject.
            int     num_stages = DORNEMEX.HeatHelper.GetNumberOfStagesByType ( m_stageType );
            bool    stage_exists = m_stageSequence < num_stages;
            Overlay.OverlayHelper.SafeGameObjectSetActive ( gameObject, stage_exists );

            if ( m_my_stage >= 0 && stage_exists ) {
                // this is an index against the whole stage list for the heat
                set_text_enabled ( true );
                // The participated image colour depends only on past or not; whether it is visible
                // is decided below.
                set_image_color ( panel_is_in_the_past() ? MachStyleSupplier.raceflowPanelPastSelected : MachStyleSupplier.raceflowPanelSelected );

                // check if we're involved in this heat
                bool    am_i_involved = DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage ( m_my_stage );
                
                // if we're involved, check if we need to highlight still
                if ( am_i_involved && m_onlyHighlightWhenThisIsTheActiveEvent ) {
                    // highlight if appropriate
                    am_i_involved = PhysDLL.HMGetPendingStageIdx() == m_my_stage;
                }
                
                // only show images if we need to highlight
                if ( am_i_involved )
                    set_image_enabled ( true );

                // update our colors
                set_text_color( panel_is_in_the_past() ? get_past_text_color(am_i_involved) : panel_is_current() ? get_text_color(am_i_involved) : get_future_text_color() );
                
                // update our name
                if ( m_stageType == HeatRules.SimpleStageType.HEAT || m_stageType == HeatRules.SimpleStageType.MAIN ) {
                    if ( m_useShortName ) {
                        m_text.text = DORNEMEX.HeatHelper.GetStageShortName ( m_my_stage );
                    }
                    else {
                        m_text.text = DORNEMEX.HeatHelper.GetStageName ( m_my_stage );
                    }
                }
            }
        }
    }


}
