/*
 * A garage item with evenly spaced settings from _limitMin to _limitMax in steps of _step. Each
 * step shows as its limit-range number with a suffix. Its true value is found by placing that
 * number within the display range and mapping that fraction linearly onto the true range.
 * FindIdxFromTrueValue goes the other way by scanning every step for the closest true value.
 */
using System;
using UnityEngine;

/// <summary>
/// This class is used to pull data from the csv and emit it in a type safe way to the garage items.
/// </summary>
public class NormalizedGarageItemsCSVImportData
{
	public string garagePart;
	public float trueMin;
	public float trueMax;
	public float displayMin;
	public float displayMax;
	public float limitMin;
	public float limitMax;
	public float step;
	public int decimalPoints;
	public int spacesBeforeSuffix;
	public string suffix;
}
[Serializable]
public class NormalizedGarageItems : GarageItemScriptableObject
{
	[SerializeField]
	private float _trueMin;
	[SerializeField]
	private float _trueMax;
	[SerializeField]
	private float _displayMin;
	[SerializeField]
	private float _displayMax;
	[SerializeField]
	private float _limitMin;
	[SerializeField]
	private float _limitMax;
	[SerializeField]
	private float _step;
	[SerializeField]
	private int _decimalPoints;
	[SerializeField]
	private int _spacesBeforeSuffix;
	[SerializeField]
	private string _suffix;
	[SerializeField]
	private string _overrideName;

	private int steps()
	{
		// The step count includes both ends, so limits 0 to 10 with a step of 0.5 give 21.
		return Mathf.RoundToInt ( ( _limitMax - _limitMin ) / _step + 1f );
	}
	private float get_true_value(int idx)
	{
		// For example, with display 0 to 100, true 0 to 1, _limitMin 20, _step 5 and idx 2, the
		// display value is 30, norm is 0.3 and the true value is 0.3.
		float norm = ( _limitMin + idx * _step - _displayMin ) / ( _displayMax - _displayMin );
		return ( _trueMax - _trueMin ) * norm + _trueMin;
	}

	private int get_nearest(float value)
	{
		float dist = 0f;
		int idx = -1;

		// Every step is recomputed and compared, and ties keep the earlier index.
		int s_count = steps ();
		for (int i = 0; i < s_count; ++i) {
			float t_dist = Mathf.Abs (value - get_true_value (i));

			if(idx < 0 || t_dist < dist) {
				dist = t_dist;
				idx = i;
			}
		}
		return idx;
	}

	//-----------------------------------------------
	// Interface realizations
	//-----------------------------------------------
	public override int Count()
	{
		return steps ();
	}
	public override string GetDisplayValue(int idx)
	{
		// The .NET "N" format adds group separators and uses the current culture; "N2" shows
		// 1234.5 as 1,234.50.
		string format = "N" + _decimalPoints.ToString ();
		string val = ( _limitMin + ( idx * _step ) ).ToString ( format );
		for (int i = 0; i < _spacesBeforeSuffix; ++i)
			val += " ";
		val += _suffix;
		return val;
	}
	public override float GetTrueValue(int idx)
	{
		return get_true_value (idx);
	}
	public override int FindIdxFromTrueValue(float v)
	{
		return get_nearest (v);
	}
	public override string GetOverrideName()
	{
		return _overrideName;
	}
}
