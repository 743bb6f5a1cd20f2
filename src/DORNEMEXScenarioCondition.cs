/*
 * Holds one scenario goal that is checked against the race record, and saves or restores it as
 * SerializedData. The only goal kind tests whether player car 0 finished at or above position
 * m_val. The constructor sets this goal with a value of 3.
 */
using UnityEngine;
using DORNEMEX;

public class DORNEMEXScenarioCondition :
    MonoBehaviour,
    ISerializableScenarioObject
{
    public enum Condition
    {
        FinishPositionEqualToOrBetterThan,
    };
    public Condition m_condition;
    public int m_val;
    public DORNEMEXScenarioCondition()
    {
        m_condition =
            Condition.FinishPositionEqualToOrBetterThan;
        m_val = 3;
    }
    public bool IsSatisfied()
    {
        switch (m_condition)
        {
            case Condition.FinishPositionEqualToOrBetterThan:
                var provider = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();
                var car = DORNEMEXGameMaster.GetGlobal().GetPlayerCar(0);
                // The provider's place is zero-based, hence +1: a provider place of 2 becomes 3rd,
                // which meets the default m_val of 3.
                var place = provider.GetPlaceByCar(car) + 1;
                return place <= m_val;
        }
        // Any condition not handled above counts as unsatisfied.
        return false;
    }
    public class SerializedData
    {
        public string name;
        public DORNEMEXScenarioCondition.Condition condition;
        public int val;
    }
    object ISerializableScenarioObject.Get()
    {
        return new SerializedData {
            name = name,
            condition = m_condition,
            val = m_val,
        };
    }
    bool ISerializableScenarioObject.Set(object o)
    {
        var d = o as SerializedData;
        if (d == null)
            return false;
        name = d.name;
        m_condition = d.condition;
        m_val = d.val;
        return true;
    }
};
