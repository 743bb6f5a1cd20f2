/*
 * Holds fixed settings for one team facility: purchase price, the pool of part series, simulation
 * driver price limits and rank limits for parts, durability and repair. Every field is readonly
 * and set only through the full constructor, so the empty constructor leaves zeros and a null
 * pool.
 */
using DORNEMEX.GameState;
using static DORNEMEX.GameState.SeasonProgress;

namespace DORNEMEX.Game
{
	public class StaticTeamFacilityData
	{
		public readonly int purchaseCost;
		public readonly CarPartSeriesInfo[] carPartSeriesPool;
		
		public readonly int minimumSimDriverPrice;
		public readonly int maximumSimDriverPrice;
		public readonly int maxPartRank;
		public readonly int maxDurabilityRank;
		public readonly int minDurabilityRank;
		public readonly int maxRepairRank;
		public readonly int minRepairRank;

		public StaticTeamFacilityData()
		{
		}

		/// <summary>
		/// The parameters give each minimum before its maximum, while the fields list maximums
		/// first, so positional arguments must follow this parameter order.
		/// </summary>
		public StaticTeamFacilityData(int purchase_cost, CarPartSeriesInfo[] car_part_series_pool, int min_sim_driver_price, int max_sim_driver_price, int max_part_rank, int min_durability, int max_durability, int min_repair, int max_repair)
		{
			this.carPartSeriesPool = car_part_series_pool;
			this.purchaseCost = purchase_cost;
			this.minimumSimDriverPrice = min_sim_driver_price;
			this.maximumSimDriverPrice = max_sim_driver_price;
			this.maxPartRank = max_part_rank;
			this.maxDurabilityRank = max_durability;
			this.minDurabilityRank = min_durability;
			this.maxRepairRank = max_repair;
			this.minRepairRank = min_repair;
		}
	}
}
