/*
 * Drives a warning panel for the car focused in one viewport, with separate lamps for engine
 * damage, oil temperature, wheel damage, low fuel and aero damage. Each frame Update fetches the
 * car's component status from the physics plugin and tests each condition against its serialized
 * threshold. It shows each lamp whose test passes and shows the root panel when at least one does.
 * Every comparison is inclusive, so a value equal to its threshold lights the lamp.
 */
using UnityEngine;
using DORNEMEX.GameState;
using Overlay;

public class VSDamageIndicators : MonoBehaviour, IVisualRequiringViewport
{
    GameObject                  m_root;
    GameObject                  m_engine_dmg_indicator;
    GameObject                  m_oil_temp_indicator;
    GameObject                  m_wheel_dmg_indicator;
    GameObject                  m_fuel_low_indicator;
    GameObject m_aero_dmg_indicator;

    /// <summary>
    /// Damage thresholds are compared with damage_amount entries indexed by the part enums, so they
    /// must use that array's scale.
    /// </summary>
    [SerializeField]
    float                       m_engine_dmg_threshold;
    [SerializeField]
    float                       m_water_temp_threshold;
    [SerializeField]
    float                       m_wheel_dmg_threshold;
    [SerializeField]
    float                       m_fuel_low_threshold;
    [SerializeField]
    float m_aero_dmg_threshold;

    int                         m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) { m_viewport_idx = viewport_idx; }

    void Awake()
    {
        m_root = VSUtil.FindChildComponent< Transform >( gameObject, "Root" ).gameObject;
        m_engine_dmg_indicator = VSUtil.FindChildComponent< Transform >( gameObject, "EngineDmgBoxFill" ).gameObject;
        m_oil_temp_indicator = VSUtil.FindChildComponent< Transform >( gameObject, "OilTempBoxFill" ).gameObject;
        m_wheel_dmg_indicator = VSUtil.FindChildComponent< Transform >( gameObject, "TireDmgBoxFill" ).gameObject;
        m_fuel_low_indicator = VSUtil.FindChildComponent< Transform >( gameObject, "LowGasBoxFill" ).gameObject;
        m_aero_dmg_indicator = VSUtil.FindChildComponent< Transform >( gameObject, "AeroDmgBoxFill" ).gameObject;
    }

    bool show_engine_damage_indicator( ref PhysType.LCarComponentStatus cs) { return cs.damage_amount[(int)DORNEMEX.EngineParts.ENGINE] >= m_engine_dmg_threshold; }
    /// <summary>
    /// Oil temperature is tested against m_water_temp_threshold.
    /// </summary>
    bool show_oil_temp_indicator( ref PhysType.LCarComponentStatus cs) { return cs.oil_temp >= m_water_temp_threshold; }
    /// <summary>
    /// Any one of the four wheels at or over the threshold lights the single tire lamp.
    /// </summary>
    bool show_wheel_damage_indicator( ref PhysType.LCarComponentStatus cs) {
        return cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.WHEEL_LEFT_FRONT ] >= m_wheel_dmg_threshold ||
               cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.WHEEL_RIGHT_FRONT] >= m_wheel_dmg_threshold ||
               cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.WHEEL_LEFT_REAR  ] >= m_wheel_dmg_threshold ||
               cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.WHEEL_RIGHT_REAR ] >= m_wheel_dmg_threshold;
    }

    bool show_fuel_low_indicator(ref PhysType.LCarComponentStatus cs)
    {
        // Compares the estimated laps of fuel left with the threshold: fuel 6 at 5 per lap gives
        // 1.2, which lights the lamp for a threshold of 1.5.
        return cs.fuel / cs.est_fuel_per_lap <= m_fuel_low_threshold;
    }

    bool show_aero_damage_indicator( ref PhysType.LCarComponentStatus cs )
    {
        // Any one of the four aero parts at or over the threshold lights the aero lamp.
        return
            cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.AERO_FRONT_SPLITTER] >= m_aero_dmg_threshold ||
            cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.AERO_FRONT_BICEPS] >= m_aero_dmg_threshold ||
            cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.AERO_REAR_WING] >= m_aero_dmg_threshold ||
            cs.damage_amount[(int)DORNEMEX.AutoPartsDamage.AERO_ENGINECOW] >= m_aero_dmg_threshold;
    }

    /// <summary>
    /// Starts with everything hidden, so no lamp shows until the first Update has decided.
    /// </summary>
    void OnEnable()
    {
        m_root.SetActive( false );
        m_engine_dmg_indicator.SetActive( false );
        m_oil_temp_indicator.SetActive( false );
        m_wheel_dmg_indicator.SetActive( false );
        m_fuel_low_indicator.SetActive( false );
        m_aero_dmg_indicator.SetActive( false );
    }

    void Update()
    {
        var gm = DORNEMEXGameMaster.GetGlobal();

        // Filled fresh every frame for whichever car the viewport focuses at that moment.
        PhysType.LCarComponentStatus cs; PhysDLL.LMPhysicsGetCarComponentStatus( out cs , gm.GetFocusCar(m_viewport_idx) );

        var engine_dmg_show = show_engine_damage_indicator( ref cs );
        var oil_temp_show = show_oil_temp_indicator( ref cs );
        var wheel_dmg_show = show_wheel_damage_indicator( ref cs );
        var fuel_low_show = show_fuel_low_indicator( ref cs );
        var aero_dmg_show = show_aero_damage_indicator( ref cs );

        var show = engine_dmg_show || oil_temp_show || wheel_dmg_show || fuel_low_show || aero_dmg_show;
        m_root.SetActive( show );
        m_engine_dmg_indicator.SetActive( engine_dmg_show );
        m_oil_temp_indicator.SetActive( oil_temp_show );
        m_wheel_dmg_indicator.SetActive( wheel_dmg_show );
        m_fuel_low_indicator.SetActive( fuel_low_show );
        m_aero_dmg_indicator.SetActive( aero_dmg_show );
    }
}
