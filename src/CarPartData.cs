/*
 * A designer-authored Unity asset for one career car part, created from the editor's Create menu.
 * Its serialized name, department, rank, performance values, condition limit, durability, repair
 * rate and brand are exposed through read-only getters.
 */
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX;

[CreateAssetMenu(fileName = "New Career Car Part Data.asset", menuName = "DORNEMEX/Career/Career Car Part Data")]
[System.Serializable]
public class CarPartData : ScriptableObject {
	[SerializeField]
	private string m_name;

	[SerializeField]
	private TeamDepartmentType m_partType;

	[SerializeField]
	private int m_rank;

	/// <summary>
	/// Starts with four entries. The getter returns this array itself, so a caller that writes into
	/// it changes the asset's data.
	/// </summary>
	[SerializeField]
	private int[] m_performanceValues = new int[4];

	[SerializeField]
	private int m_conditionMax;

	[SerializeField]
	private int m_durability;

	[SerializeField]
	private int m_repairRate;

	[SerializeField]
	private CarPartBrand m_brand;

	public string GetName() {
		return m_name;
	}

	public TeamDepartmentType GetDepartmentType() {
		return m_partType;
	}

	public int GetRank() {
		return m_rank;
	}

	public int[] GetPerformanceValues() {
		return m_performanceValues;
	}

	public int GetConditionMax() {
		return m_conditionMax;
	}

	public int GetDurabilityRank() {
		return m_durability;
	}

	public int GetRepairRateRank() {
		return m_repairRate;
	}

	public CarPartBrand GetCarPartBrand() {
		return m_brand;
	}
}
