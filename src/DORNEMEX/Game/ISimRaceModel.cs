/*
 * Exposes a simulated race's per-participant results, the incidents involving one persona, and its
 * results handler.
 */
using System.Collections.Generic;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
  public interface ISimRaceModel
  {
    ISPParticipantRaceResults[] GetResults();

    List<IncidentPacket> GetIncidentsWithPersona(PersonaId persona_id);

    RaceResultsHandler GetRaceResultsHandler();
  }
}
