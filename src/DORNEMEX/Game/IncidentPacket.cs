/*
 * A serializable record tying a persona id to an AI incident type, set once by the constructor.
 */
using UnityEngine;

namespace DORNEMEX.Game
{
    [System.Serializable]
    public class IncidentPacket
    {
        public PersonaId personaId;
        public PhysType.AIIncidentType incidentType;

        public IncidentPacket(PersonaId persona_id, PhysType.AIIncidentType incident_type)
        {
            personaId = persona_id;
            incidentType = incident_type;
        }
    }
}
