/*
 * Pairs a persona id with a relationship score; the constructor stores its anger_score argument as
 * that score.
 */
using UnityEngine;

namespace DORNEMEX.Game
{
    public class RelationshipPacket
    {
        public PersonaId personaId;
        public int relationshipScore;

        public RelationshipPacket(PersonaId persona_id, int anger_score)
        {
            personaId = persona_id;
            relationshipScore = anger_score;
        }

    }
}
