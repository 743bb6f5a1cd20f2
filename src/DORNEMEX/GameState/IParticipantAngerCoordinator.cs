/*
 * Pairs a per-participant incident report with a query of whether that participant starts this
 * race mad.
 */
namespace DORNEMEX.GameState
{
	public interface IParticipantAngerCoordinator
	{
		bool IsParticipantStartingThisRaceMad(ParticipantId p);
		void NotifyIncidentOccurred(ParticipantId p, PhysType.AIIncidentType t);
	}
}
