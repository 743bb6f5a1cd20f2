/*
 * Builds a list of CarEntry for one event from season progress and event info, in three variants:
 * without players, with players, or with players where the personas listed in the PersonaProxy
 * list are swapped for their proxies.
 */
using System.Collections.Generic;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
  public interface IRosterGenerator
  {
    
    List<CarEntry> CreateRosterWithoutPlayers(
      ISeasonProgress season_progress,
      IEventInfo event_info);

    
    List<CarEntry> CreateRosterWithPlayers(
      ISeasonProgress season_progress,
      IEventInfo event_info);

    
    List<CarEntry> CreateRosterWithPlayersReplacingPersonas(
      ISeasonProgress season_progress,
      System.Collections.Generic.List<PersonaProxy> proxies,
      IEventInfo event_info);
  }
}
