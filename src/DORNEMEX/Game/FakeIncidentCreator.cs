/*
 * Makes up the incidents one car suffered in a simulated race. First it makes 20 rolls, each of
 * which hits with probability 0.25 times incident_factor; a hit is severe 1% of the time, moderate
 * 9% and small otherwise. Then it shuffles the participants and hands out severity in shuffled
 * order: the first participants are marked Severe, the next Moderate, then Mild, as many of each
 * as were counted. Everyone after that gets a 10% chance of a pleasant interaction and otherwise
 * none. If more incidents are counted than there are participants, the extra ones are not handed
 * out.
 */
using UnityEngine;
using System.Collections.Generic;
using static DORNEMEX.GameState.SeasonProgress;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
	public class FakeIncidentCreator
	{
		/// <summary>
		/// Fisher–Yates shuffle of 0 to length - 1. The integer Random.Range excludes its maximum,
		/// so the swap partner always lies in [j, length).
		/// </summary>
		private int[] create_random_ints(int length)
		{
			int[] ai_raceOrder = new int[length];
			for (int i = 0; i < ai_raceOrder.Length; i++)
			{
				ai_raceOrder[i] = i;
			}
			for (int j = 0; j < ai_raceOrder.Length; j++)
			{
				int num = Random.Range(j, ai_raceOrder.Length);
				int num2 = ai_raceOrder[j];
				ai_raceOrder[j] = ai_raceOrder[num];
				ai_raceOrder[num] = num2;
			}
			return ai_raceOrder;
		}

		private PhysType.AIIncidentType get_incident_type(int num_large_incidents, int num_medium_incidents, int num_small_incidents, int count)
		{
			if (count < num_large_incidents)
			{
				return PhysType.AIIncidentType.Severe;
			}
			if (count < num_large_incidents + num_medium_incidents)
			{
				return PhysType.AIIncidentType.Moderate;
			}
			if (count < num_large_incidents + num_medium_incidents + num_small_incidents)
			{
				return PhysType.AIIncidentType.Mild;
			}
			// This point is reached only after every counted incident has been handed out.
			if (Random.value <= 1f / 10f)
			{
				return PhysType.AIIncidentType.PleasantInteraction;
			}
			return PhysType.AIIncidentType.None;
		}

		public List<IncidentPacket> CreateIncidents(ISeasonProgress season_progress, float lap_count, float incident_factor)
		{
			const int counts = 20;
			List<ISPParticipantSeasonInfo> all_participant_season_info = season_progress.GetAllParticipantSeasonInfo();
			int[] indicies = create_random_ints(all_participant_season_info.Count);
			int large = 0;
			int medium = 0;
			int small = 0;
			for (int i = 0; i < counts; i++)
			{
				// With incident_factor 4 every one of the 20 rolls hits. With 0.25 each roll hits
				// only 6.25% of the time.
				if (Random.value <= 0.25f * incident_factor)
				{
					float value = Random.value;
					if (value <= 0.01f)
					{
						large++;
					}
					else if (value <= 0.1f)
					{
						medium++;
					}
					else
					{
						small++;
					}
				}
			}
			List<IncidentPacket> retval = new List<IncidentPacket>();
			for (int j = 0; j < all_participant_season_info.Count; j++)
			{
				int data_idx = indicies[j];
				PhysType.AIIncidentType incident_type = get_incident_type(large, medium, small, j);
				IncidentPacket packet = new IncidentPacket(all_participant_season_info[data_idx].personaId, incident_type);
				retval.Add(packet);
			}
			return retval;
		}

	}
}
