/*
 * Shows the controller diagram for one player: a wheel picture when that player's controls report
 * a wheel, otherwise a PS4 or Xbox gamepad picture chosen by platform, with the shoulder and
 * face-button labels filled in from the player's gamepad configuration. update_controller does all
 * the work and runs on Awake and on every OnEnable. SetPlayerIdx only stores the index, so a new
 * player is shown at the next enable. The PC-only diagram tip is toggled in the same pass.
 */
using UnityEngine;
using TMPro;
using DORNEMEX; using DORNEMEX.AudioSystem; using DORNEMEX.Input;

public class VSControllerView : MonoBehaviour, IVisualRequiringViewport
{
    int                 m_viewport_idx;
    int                 m_player_idx;
    [SerializeField]
    TextMeshProUGUI[]   m_left_shoulder_text;
    [SerializeField]
    TextMeshProUGUI[]   m_right_shoulder_text;
    [SerializeField]
    TextMeshProUGUI[]   m_alt_1_text;
    [SerializeField]
    TextMeshProUGUI[]   m_alt_2_text;


    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) { m_viewport_idx = viewport_idx; }

    void update_controller()
    {
        // All four named children must exist in the prefab, since each lookup result is used
        // directly below.
        CanvasRenderer wheelController = VSUtil.FindChildComponent< CanvasRenderer >( gameObject, "WheelController" );
        CanvasRenderer xboxController = VSUtil.FindChildComponent< CanvasRenderer >( gameObject, "XboxController" );
        CanvasRenderer ps4Controller = VSUtil.FindChildComponent< CanvasRenderer >( gameObject, "PS4Controller" );
        TextMeshProUGUI diagramTip = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "DiagramTip" );

        PlatformType.Platform platform = PlatformProxy.platformFeatures.GetPlatformType().platform;
        if( InputSys.Global().GetPlayerControls( m_player_idx ).HasWheel() )
        {
            wheelController.gameObject.SetActive( true );
            ps4Controller.gameObject.SetActive( false );
            xboxController.gameObject.SetActive( false );
        }
        else
        {
            var per_player_settings = DORNEMEX.GameState.GSProxy.playerState.GetPerPlayerSettingsData( m_player_idx );
            // Labels are set only on the gamepad path; while a wheel is shown they keep their
            // previous text.
            set_configuration_display( per_player_settings.gamepadConfiguration );
            wheelController.gameObject.SetActive( false );
            // Every platform other than PS4 uses the Xbox diagram, so exactly one gamepad picture
            // is active.
            ps4Controller.gameObject.SetActive( platform == PlatformType.Platform.PS4 );
            xboxController.gameObject.SetActive( platform != PlatformType.Platform.PS4 );
        }

        if( PlatformProxy.platformFeatures.GetPlatformType().isPC )
        {
            diagramTip.gameObject.SetActive(true);
        }
        else
        {
            diagramTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills every label in each serialized array with the game-control name bound to one physical
    /// button for this player and configuration: left bumper, right bumper, west for alt 1 and
    /// north for alt 2. Empty arrays are skipped.
    /// </summary>
    void set_configuration_display( int cfg_idx )
    {
        var input_system = InputSys.Global();
        foreach( var text in m_left_shoulder_text )
            text.text = input_system.GetGameControlNameForControllerControlType(m_player_idx, cfg_idx, ControllerDigitalControlType.L_BUMPER);
        foreach( var text in m_right_shoulder_text )
            text.text = input_system.GetGameControlNameForControllerControlType(m_player_idx, cfg_idx, ControllerDigitalControlType.R_BUMPER);
        foreach( var text in m_alt_1_text )
            text.text = input_system.GetGameControlNameForControllerControlType(m_player_idx, cfg_idx, ControllerDigitalControlType.WEST);
        foreach( var text in m_alt_2_text )
            text.text = input_system.GetGameControlNameForControllerControlType(m_player_idx, cfg_idx, ControllerDigitalControlType.NORTH);
    }

    void Awake()
    {
        update_controller();
    }
    /// <summary>
    /// Unity does not call this name by itself; OnEnable forwards to it.
    /// </summary>
    void Enable()
    {
        update_controller();
    }
    void OnEnable()
    {
        Enable();
    }
    public void SetPlayerIdx( int player_idx )
    {
        m_player_idx = player_idx;
    }
}
