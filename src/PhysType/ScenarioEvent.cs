/*
 * An event of the given type for one car at action_time, laid out in field order for marshalling.
 */
using System.Runtime.InteropServices;

namespace PhysType
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ScenarioEvent
    {
        public float action_time;
        public int car;
        public DORNEMEXScenarioEvent.EventType type;
        public float data;
    }
}
