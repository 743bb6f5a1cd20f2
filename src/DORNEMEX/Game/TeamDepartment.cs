/*
 * A serializable record of a car department that fills in its display name and description from
 * its type when it is constructed. The two private switch helpers map each of the five known
 * department types to a fixed string, and any other type gets empty strings for both. Because name
 * and description are public fields, they can be changed after construction and then no longer
 * follow type.
 */
using System;
using System.Linq;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
   [Serializable]
    public class TeamDepartment
    {
        /// <summary>
        /// Only the constructor sets this. Changing it later does not refresh name or description.
        /// </summary>
        public TeamDepartmentType type;
        public string name;
        public string description;

        private const string CHASSIS_NAME = "Chassis";
        private const string ENGINE_NAME = "Engine";
        private const string SUSPENSION_NAME = "Suspension";
        private const string TIRES_NAME = "Tires";
        private const string WINGS_NAME = "Wings";

        /// <summary>
        /// The descriptions carry inline style tags named Accent, so whatever displays them must
        /// handle those tags.
        /// </summary>
        private const string CHASSIS_DESC = "The chassis is the <style=\"Accent\">main structure</style> of the car. Its construction and material impact the <style=\"Accent\">weight, aerodynamics, and speed</style> of the car while racing. A chassis's frame also helps protect the driver and engine.";
        private const string ENGINE_DESC = "All the power comes from the car's engine. A better engine will produce <style=\"Accent\">more power</style> over a <style=\"Accent\">longer period of time</style>. Since they consist of many complex components, engines tend to be expensive investments.";
        private const string SUSPENSION_DESC = "The suspension system impacts the <style=\"Accent\">control and handling</style> of the car. It consists of a multitude of components, including the shock absorbers, sway bars, steering assembly, and braking system.";
        private const string TIRES_DESC = "Fresh tires are critical for <style=\"Accent\">maintaining traction</style> on a variety of surfaces. This directly impacts the <style=\"Accent\">handling</style> of the car. Because the tread wears quickly, tires need to be replaced more frequently than other car parts.";
        private const string WINGS_DESC = "The wings control the <style=\"Accent\">flow of air</style> around a car while it races. This affects <style=\"Accent\">handling</style> through the effect of downforce as well as <style=\"Accent\">speed</style> through the effect of drag.";

        private string get_description(TeamDepartmentType t)
        {
            switch( t )
            {
                case TeamDepartmentType.TDT_CHASSIS: return CHASSIS_DESC;
                case TeamDepartmentType.TDT_ENGINE: return ENGINE_DESC;
                case TeamDepartmentType.TDT_SUSPENSION: return SUSPENSION_DESC;
                case TeamDepartmentType.TDT_TIRES: return TIRES_DESC;
                case TeamDepartmentType.TDT_WINGS: return WINGS_DESC;
                default: return "";
            }
        }

        private string get_name(TeamDepartmentType t)
        {
            switch( t )
            {
                case TeamDepartmentType.TDT_CHASSIS: return CHASSIS_NAME;
                case TeamDepartmentType.TDT_ENGINE: return ENGINE_NAME;
                case TeamDepartmentType.TDT_SUSPENSION: return SUSPENSION_NAME;
                case TeamDepartmentType.TDT_TIRES: return TIRES_NAME;
                case TeamDepartmentType.TDT_WINGS: return WINGS_NAME;
                default: return "";
            }
        }

        /// <summary>
        /// type is assigned before either lookup reads it, so name and description match the type
        /// given here.
        /// </summary>
        public TeamDepartment(TeamDepartmentType t)
        {
            type = t;

            name = get_name(type);
            description = get_description(type);
        }
    }
}
