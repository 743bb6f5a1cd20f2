/*
 * Holds one scripted scenario event, made up of a type, a data value and a wait time. Flush queues
 * it with the physics side for a given car and time. Get and Set convert the event to and from
 * SerializedData, which DORNEMEXScenarioCar uses to save its child events.
 */
using PhysType;
using UnityEngine;
using DORNEMEX;

public class DORNEMEXScenarioEvent :
    MonoBehaviour,
    ISerializableScenarioObject
{
    public enum EventType
    {
        None,
        BlowTire,
        Spin,
        GotoPit,
        Skill,
        SetTireWear,
        SetFuel,
    };

    public float m_wait;
    public EventType m_type;
    public float m_data;
    /// <summary>
    /// The car index and action time come from the caller; m_wait is not read here, and the built
    /// event is passed to PhysDLL by reference.
    /// </summary>
    public void Flush(int car, float action_time)
    {
        var ev = new PhysType.ScenarioEvent();
        ev.action_time = action_time;
        ev.car = car;
        ev.type = m_type;
        ev.data = m_data;
        PhysDLL.ScenarioAddEvent(ref ev);
    }

    public class SerializedData
    {
        public string name;
        public float wait;
        public DORNEMEXScenarioEvent.EventType type;
        public float data;
    }
    object ISerializableScenarioObject.Get()
    {
        return new SerializedData {
            name = name,
            wait = m_wait,
            type = m_type,
            data = m_data,
        };
    }
    bool ISerializableScenarioObject.Set(object o)
    {
        var d = o as SerializedData;
        if (d == null)
            return false;
        name = d.name;
        m_wait = d.wait;
        m_type = d.type;
        m_data = d.data;
        return true;
    }
}
