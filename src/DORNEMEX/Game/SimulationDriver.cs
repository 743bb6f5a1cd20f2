/*
 * Holds a hired simulation driver's name, skill rank, aggression from 1 to 10, and price. The rank
 * is the same for every ranking category. The incident factor maps aggression 1–10 linearly onto
 * 0.25–4, so level 1 gives 0.25 and level 10 gives 4.
 */
using UnityEngine;
using DORNEMEX.TrackData;

namespace DORNEMEX.Game
{
	[System.Serializable]
	public class SimulationDriver : ISimulationDriver
	{
		private string name;
		private int driverSkillRank;
		private int aggressiveness;
		private int cost;

		public const int AGGRESSIVENESS_MAX = 10;
		public const int AGGRESSIVENESS_MIN = 1;

		public int GetRank(DriverRankingCategory drc)
		{
			return driverSkillRank;
		}

		public int GetAggressionLevel()
		{
			return aggressiveness;
		}

		public string GetName()
		{
			return name;
		}

		public int GetPrice()
		{
			return this.cost;
		}

		public void SetPrice(int price)
		{
			this.cost = price;
		}

		public float GetIncidentFactor()
		{
			return DORNEMEXMath.Map((float)AGGRESSIVENESS_MIN, (float)AGGRESSIVENESS_MAX, 1f / 4f, 4f / 1f, (float)aggressiveness);
		}

		public SimulationDriver(int overall_skill, int aggressive_level, string _name)
		{
			driverSkillRank = overall_skill;
			aggressiveness = aggressive_level;
			name = _name;
		}

	}
}
