/*
 * Describes one car's starting setup in a scenario and moves it between the scene, the physics
 * side and saved data. ScenarioCarConfig holds the start location, orientation and speed modes
 * plus the lap and speed values. Raw position and heading are copied from the Unity object only
 * when Flush runs. Flush sends the config for a given car slot to PhysDLL. Get and Set turn the
 * car, its transform and its child scenario events into SerializedData and back.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[System.Serializable]
public struct ScenarioCarConfig
{
    /// <summary>
    /// With SSL_RAW the start point is taken from the object's position each time Flush runs; other
    /// modes leave raw_loc as last set.
    /// </summary>
    public ScenarioStartLocation ss_loc;
    private CalmeNo.Point3D raw_loc;
    public ScenarioStartOrientation ss_or;
    private CalmeNo.Point3D raw_or;
    public ScenarioStartVelocity ss_v0;
    public float v0;
    public int lap;
    /// <summary>
    /// Copies position and forward vector into raw_loc and raw_or, each only when its own mode is
    /// the raw one; in other modes the stored raw value stays unchanged.
    /// </summary>
    public void UpdateFromUnityObject(MonoBehaviour b)
    {
        if (ss_loc == ScenarioStartLocation.SSL_RAW)
            raw_loc = new CalmeNo.Point3D(b.transform.position);
        if (ss_or == ScenarioStartOrientation.SSO_RAW)
            raw_or = new CalmeNo.Point3D(b.transform.forward);
    }
    public void SetDefaults()
    {
        // Both raw points are zeroed here; in raw mode they are refreshed from the transform at
        // Flush anyway.
        raw_loc = raw_or = new CalmeNo.Point3D(0.0f, 0.0f, 0.0f);
        v0 = 0.0f;
        lap = 0;
        ss_loc = ScenarioStartLocation.SSL_RAW;
        ss_or = ScenarioStartOrientation.SSO_CENTERLINE;
        ss_v0 = ScenarioStartVelocity.SSV_V0_PLUS_RACINGLINE;
    }
}

public class DORNEMEXScenarioCar : MonoBehaviour, ISerializableScenarioObject
{
    public ScenarioCarConfig m_cfg;
    public string m_driver_number;
    public bool m_is_player;
    /// <summary>
    /// An empty driver number counts as a random driver, and SetDefaults puts every car in this
    /// state.
    /// </summary>
    public bool IsRandomDriver()
    {
        return m_driver_number == "";
    }
    public string GetDriverNumber()
    {
        return m_driver_number;
    }
    public bool IsPlayer()
    {
        return m_is_player;
    }
    /// <summary>
    /// Refreshes the raw pose from the transform before handing the config to the physics side for
    /// slot idx, so moving the object in the scene changes a raw start without editing m_cfg.
    /// </summary>
    public void Flush(int idx)
    {
        m_cfg.UpdateFromUnityObject(this);
        PhysDLL.ScenarioSetCarConfig(idx, ref m_cfg);
    }
    public void SetDefaults()
    {
        m_driver_number = "";
        m_is_player = false;
        m_cfg.SetDefaults();
    }

    /// <summary>
    /// Editor marker: a unit cube at the start point and a 2 m line along forward showing the start
    /// heading.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(
            transform.position,
            transform.position + transform.forward * 2.0f);
        Gizmos.DrawCube(transform.position, new Vector3(1.0f, 1.0f, 1.0f));
    }

    public List<DORNEMEXScenarioEvent> GetScenarioEvents()
    {
        return DORNEMEXUtil.GetChildComponents<DORNEMEXScenarioEvent>(transform);
    }

    public class SerializedData
    {
        public string name;
        public CalmeNo.Point3D position;
        public CalmeNo.Quat rotation;
        public string driver_number;
        public bool is_player;
        public ScenarioCarConfig cfg;
        public DORNEMEXScenarioEvent.SerializedData[] serialized_events;
    }
    object ISerializableScenarioObject.Get()
    {
        var d = new SerializedData();
        d.name = name;
        d.position = new CalmeNo.Point3D(transform.position);
        d.rotation = new CalmeNo.Quat(transform.rotation);
        d.driver_number = this.m_driver_number;
        d.is_player = this.m_is_player;
        d.cfg = this.m_cfg;
        // Child scenario events are stored inside the car's data, so a car's events travel with
        // it.
        d.serialized_events = ScenarioSerializer.SerializeChildren<
            DORNEMEXScenarioEvent.SerializedData, DORNEMEXScenarioEvent>(transform);
        return d;
    }
    bool ISerializableScenarioObject.Set(object o)
    {
        var d = o as SerializedData;
        if (d == null)
            return false;
        name = d.name;
        transform.position = d.position.Convert();
        transform.rotation = d.rotation.Convert();
        m_driver_number = d.driver_number;
        m_is_player = d.is_player;
        this.m_cfg = d.cfg;
        // Everything above is already applied when restoring the children fails, so a false result
        // can leave the car partly updated.
        if (!ScenarioSerializer.DeserializeChildren<DORNEMEXScenarioEvent>(
            transform, d.serialized_events))
            return false;
        return true;
    }
}
