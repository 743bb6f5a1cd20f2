/*
 * Tracks one car part's id and its current condition, and looks up every other stat in the current
 * league's part series table on each call. The id alone therefore decides name, rank, brand,
 * durability, repair rate and performance. Condition runs from conditionMax down to CONDITION_MIN
 * and is mapped onto an index into performanceValues, with full condition at index 0 and the
 * lowest condition at the last index. That index doubles as the condition status and as the band
 * used by the threshold methods. Most lookups return a fixed fallback when the id has no entry in
 * the table.
 */
using DORNEMEX.GameState;
using static DORNEMEX.GameState.SeasonProgress;
using System;
using UnityEngine;

namespace DORNEMEX.Game
{
	[Serializable]
	public class CarPart
	{
		public CarPart()
		{
			// When the player object is serialized, this class will be deserialized using this constructor.
		}

		/// <summary>
		/// A new part starts at full condition. If the id is not in the current league's table,
		/// that maximum falls back to 1.
		/// </summary>
		public CarPart(CarPartId cp_id)
		{
			this.id = cp_id;
			this.condition = this.get_condition_max();
		}
		private CarPartInfo get_car_part_info()
		{
			// Returns the first non-null series entry whose info id matches, searched linearly.
			// Returns null when nothing matches, which is the case the callers' fallbacks cover.
			return Array.Find(TeamDataLibrary.GetCarPartSeriesInfos(LeagueManager.GetCurrentLeagueId()), cpsi => cpsi != null && cpsi.info.id == id)?.info;
		}

		public CarPartId id;
		public int condition;

		public const int CONDITION_MIN = 1;

		private int get_condition_max()
		{
			CarPartInfo info = get_car_part_info();
			// The fallback equals CONDITION_MIN, so an unknown part is treated as both full and
			// minimal.
			if (info == null) return 1;

			return info.conditionMax;
		}

		private int calc_performance_idx(CarPartInfo car_part_info, int given_condition)
		{
			int num_indicies_max = Mathf.Max(car_part_info.performanceValues.Length - 1, 0);
			// The Map call sends conditionMax to index 0 and CONDITION_MIN to the last index. With
			// conditionMax 100 and five performance values, condition 100 gives 0, condition 1
			// gives 4, and condition 50 gives about 2.02, floored to 2. With a single value every
			// condition gives index 0.
			return Mathf.FloorToInt(DORNEMEXMath.Map(car_part_info.conditionMax, CONDITION_MIN, 0, num_indicies_max, given_condition));
		}
		private int get_current_performance_idx()
		{
			var info = get_car_part_info();
			return this.calc_performance_idx(info, this.condition);
		}
		private int calc_condition_threshold_max(int current_idx)
		{
			CarPartInfo car_part_info = get_car_part_info();
			int num_performance_idx = Mathf.Max(1, car_part_info.performanceValues.Length - 1);
			// Splits the condition range into equal bands, rounding the band size up. With
			// conditionMax 100 and five values there are 4 bands of 25, so index 2 returns 100 -
			// 50 = 50 as the top condition of that band. Max(1, …) keeps the divisor above zero
			// when there is only one value.
			int perf_idx_size = Mathf.CeilToInt((get_condition_max() / (float)(num_performance_idx)));
			return get_condition_max() - (perf_idx_size * current_idx);
		}

		private CarPartConditionStatus calc_car_part_condition_status(int given_condition)
		{
			CarPartInfo car_part_info = get_car_part_info();
			if (car_part_info == null)
			{
				return CarPartConditionStatus.CPCS_EXCELLENT;
			}

			// The performance index is cast straight to the enum, so the enum order has to follow
			// performanceValues from best to worst.
			return (CarPartConditionStatus)calc_performance_idx(car_part_info, given_condition);
		}

		public TeamDepartmentType GetPartType()
		{
			CarPartInfo car_part_info = get_car_part_info();
			if (car_part_info == null)
			{
				return TeamDepartmentType.TDT_ENGINE;
			}

			return car_part_info.partType;
		}

		public int GetPerformanceSkill()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null) return 0;

			int perf_idx = calc_performance_idx(info, this.condition);
			return info.performanceValues[perf_idx];
		}

		public int GetMaxPerformanceSkill()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null)
			{
				return 0;
			}
			// Index 0 is the value at full condition, so it is the best the part can deliver.
			return info.performanceValues[0];
		}

		public string GetName()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null) return "";

			return info.name;
		}

		public int GetRank()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null) return 1;

			return info.rank;
		}

		public int GetConditionMax()
		{
			return this.get_condition_max();
		}

		public int GetCurrentThresholdConditionMax()
		{
			int current_idx = this.get_current_performance_idx();
			return this.calc_condition_threshold_max(current_idx);
		}

		public CarPartConditionStatus GetCarPartConditionStatus()
		{
			return this.calc_car_part_condition_status(this.condition);
		}

		public CarPartConditionStatus CalculateCarPartConditionStatus(int given_condition)
		{
			return this.calc_car_part_condition_status(given_condition);
		}

		public int GetDurability()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null) return 0;

			return info.durability;
		}

		public int GetRepairRate()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null) return 0;

			return info.repairRate;
		}

		public CarPartBrand GetBrand()
		{
			CarPartInfo info = get_car_part_info();
			if (info == null) return CarPartBrand.BUDGET;

			return info.brand;
		}

		public void Repair()
		{
			condition = get_condition_max();
		}

		public bool CanBeRepaired()
		{
			return condition < get_condition_max();
		}

		public float CalculateConditionPercentWithThreshold()
		{
			CarPartInfo car_part_info = get_car_part_info();
			int current_idx = this.get_current_performance_idx();
			// At the last index there is no lower band to measure against, so the fraction is 0.
			if (current_idx >= (car_part_info).performanceValues.Length - 1)
			{
				return 0.0f;
			}

			float current_idx_max = calc_condition_threshold_max(current_idx);
			int next_idx = current_idx + 1;
			float next_idx_max = calc_condition_threshold_max(next_idx);
			// Gives the fraction of the way from the next band's top up to this band's top. With
			// bands of 25 from 100, condition 60 sits at index 1 with tops 75 and 50, so the
			// result is (60 - 50) / 25 = 0.4.
			return ((this.condition - next_idx_max) / (current_idx_max - next_idx_max));
		}

	}
}
