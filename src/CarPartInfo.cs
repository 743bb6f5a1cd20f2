/*
 * Runtime record of one car part, keyed by CarPartId and carrying the same stats as CarPartData.
 * Each field is readonly and is set only by a constructor.
 */
using DORNEMEX.GameState;
using UnityEngine;
using DORNEMEX;

public class CarPartInfo {
	public readonly CarPartId id;
	public readonly string name;
	public readonly TeamDepartmentType partType;
	public readonly int rank;
	/// <summary>
	/// readonly fixes only the reference. The array is stored as passed in, so its elements can
	/// still be changed through any other reference to it.
	/// </summary>
	public readonly int[] performanceValues;
	public readonly int conditionMax;
	public readonly int durability;
	public readonly int repairRate;
	public readonly CarPartBrand brand;

	/// <summary>
	/// Leaves every field at its default: null references and zero numbers.
	/// </summary>
	public CarPartInfo() {
	}

	public CarPartInfo(CarPartId car_part_id, string n, int r, TeamDepartmentType part_type, int[] performance_vals, int condition_max, int dur, int repair_rate, CarPartBrand car_part_brand) {
		id = car_part_id;
		name = n;
		rank = r;
		partType = part_type;
		performanceValues = performance_vals;
		conditionMax = condition_max;
		durability = dur;
		repairRate = repair_rate;
		brand = car_part_brand;
	}
}
