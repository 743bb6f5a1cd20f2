/*
 * Declares the sponsor and merchant manager kinds and an abstract ScriptableObject base for
 * company managers. Inspector fields for name, hire cost and photo back the
 * DORNEMEX.ICompanyManager members through explicit interface implementation. Subclasses supply
 * the manager type and the payout and cost factors. The base class implements the
 * DORNEMEX-namespace interface, not the global ICompanyManager declared above it.
 */
using UnityEngine;
using UnityEngine.Serialization;

public enum CompanyManagerType
{
	SPONSOR,
	MERCHANT
};


public interface ICompanyManager {
	int GetId();
	string GetName();
	Sprite GetPhoto();
	int GetCost();
}

public abstract class ABaseCompanyManagerInfo : ScriptableObject, DORNEMEX.ICompanyManager {
	#region Inspector Fields
	[SerializeField]
	protected string m_name = "";

	/// <summary>
	/// GetCost returns this -1 unchanged when no cost is set in the inspector.
	/// </summary>
	[SerializeField]
	protected int m_hire_cost = -1;

	[SerializeField]
	protected Sprite m_photo = null;
	#endregion Inspector Fields

	/// <summary>
	/// Not serialized, so it is -1 on every load until SetId is called at runtime.
	/// </summary>
	private int m_id = -1;

	public abstract DORNEMEX.CompanyManagerType GetManagerType();
	public abstract float GetIncentivePayoutFactor();
	public abstract float GetMerchPayoutFactor();
	public abstract float GetPartsCostFactor();
	public abstract float GetRepairCostFactor();

	/// <summary>
	/// Explicit implementations, reachable only through a DORNEMEX.ICompanyManager reference.
	/// </summary>
	int DORNEMEX.ICompanyManager.GetId() { return m_id; }
	string DORNEMEX.ICompanyManager.GetName() { return m_name; }
	Sprite DORNEMEX.ICompanyManager.GetPhoto() { return m_photo; }
	int DORNEMEX.ICompanyManager.GetCost() { return m_hire_cost; }

	public void SetId(int id) { this.m_id = id; }
}
