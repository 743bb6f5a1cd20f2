/*
 * A garage item whose settings come from two parallel serialized lists, where one index links a
 * true value to its display label. FindIdxFromTrueValue maps any float to the index of the nearest
 * stored true value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is used to pull data from the csv and emit it in a type safe way to the garage items.
/// </summary>
public class ListGarageItemsCSVImportData
{
	public float trueVals;
	public string displayVals;
}
[Serializable]
public class ListGarageItems : GarageItemScriptableObject, ICSVImporter<ListGarageItemsCSVImportData>
{
	[SerializeField]
	private List<float> _trueVals = new List<float> ();
	[SerializeField]
	private List<string> _displayVals = new List<string> ();
	[SerializeField]
	private string _overrideName;

	public bool ImportFromCSVData(ListGarageItemsCSVImportData csv)
	{
		return true;
	}

	/// <summary>
	/// Linear scan in which only a strictly smaller distance replaces the best, so ties keep the
	/// earlier index. With values 1, 2, 3 and input 2.5, the distances are 1.5, 0.5 and 0.5, so the
	/// result is 1. An empty list gives -1.
	/// </summary>
	private int get_nearest(float value)
	{
		float dist = 0f;
		int idx = -1;

		for(int i = 0; i < _trueVals.Count; ++i) {
			float t_dist = Mathf.Abs(value - _trueVals[i]);

			if(idx < 0 || t_dist < dist) {
				dist = t_dist;
				idx = i;
			}
		}

		return idx;
	}

	void OnEnable()
	{
	}

	//-----------------------------------------------
	// Interface realizations
	//-----------------------------------------------
	public override int Count()
	{
		return _trueVals.Count;
	}
	public override string GetDisplayValue(int idx)
	{
		return _displayVals[idx];
	}
	public override float GetTrueValue(int idx)
	{
		return _trueVals[idx];
	} 
	public override int FindIdxFromTrueValue(float v)
	{
		return get_nearest(v);
	}
	public override string GetOverrideName()
	{
		return _overrideName;
	}
}
