/*
 * Holds references, set in the Inspector, to the physics prefab's components and controllers. It
 * also holds a per-chassis table of shell, collision and wheel objects that GetChassisData looks
 * up by chassis id.
 */
using System;
using UnityEngine;

[Serializable]
public class PhysicsPrefabChassisData
{
    public ChassisIdAsset chassis_id;
    public Transform car_shell_for_track_projects;
    public Transform car_collision_assembly;
    public GfxWheelBehaviour car_wheel_for_track_projects;
}

public class PhysicsPrefabResources : MonoBehaviour 
{
    public UnityEngine.Rigidbody m_car_rigid_body;
    public MachStyleSupplier m_mach_style_supplier;
    public Transform m_in_game_overlays;
    public Transform m_black_screen;
    public DORNEMEXWallScrapeController m_wall_scrape_controller;
    public DORNEMEXPitboxController m_pitbox_controller;
    public DORNEMEXCollisionSparkController m_collision_spark_controller;
    public DORNEMEXCollisionDebrisController m_collision_debris_controller;
    public DORNEMEXCrowdNoise m_crowd_noise;
    public DORNEMEXTrainingLine m_training_line;
    public DORNEMEX.TireSkidSettings m_default_skid_settings;
    public DORNEMEXTireSmokeController m_lite_tire_smoke;
    public DORNEMEXTireSmokeController m_tire_smoke;
    public DORNEMEXGrassThrowerController m_lite_grass_thrower;
    public DORNEMEXGrassThrowerController m_grass_thrower;

    [SerializeField]
    public PhysicsPrefabChassisData[] m_chassisdata;
    /// <summary>
    /// Linear scan that returns the first entry whose asset id equals key. It returns null when the
    /// table is null or nothing matches.
    /// </summary>
    public PhysicsPrefabChassisData GetChassisData(ChassisId key)
    {
        if (m_chassisdata == null)
            return null;
        for (int i=0; i < m_chassisdata.Length; ++i)
        {
            PhysicsPrefabChassisData chassis = m_chassisdata[i];
            if (chassis.chassis_id.id == key)
                return chassis;
        }
        return null;
    }
}
