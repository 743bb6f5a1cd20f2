/*
 * Describes a race scenario: lap count, event, league and challenging-driver ids, a config struct,
 * and child car and condition objects. FlushCompleteScenario pushes the config to PhysDLL, then
 * each child car and its timed events, indexed by car order. NotifyPreExport copies ids out of
 * their asset references into serialized fields, and Get packs those fields plus serialized
 * children into a SerializedData. Set restores them and recreates condition and car children as
 * new GameObjects through ScenarioSerializer. Win checks read the child conditions directly.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using DORNEMEX;

/*! @brief Contains all the info necessary to set up a Phals for a race. */
[Serializable]
public struct ScenarioConfig
{
    //Set to true by Init() and by PrepareForFlush().
	bool valid;
    /// <summary>
    /// The inspector limits skill_f to 0.3–1.4; values assigned in code, including through Init and
    /// Set, are not limited.
    /// </summary>
    [Range(0.3f, 1.4f)]
    public float skill_f;
    public int default_start_lap;
	public void PrepareForFlush()
	{
		valid=true;
	}
	/// <summary>
	/// Defaults used by the scenario constructor: skill 1.0 and start lap -5.
	/// </summary>
	public void Init()
	{
		valid=true;
		skill_f=1.0f;
		default_start_lap=-5;
	}
}

/**
	\brief An asset containing enough information to piecewise-deserialize a race.
*/
public class DORNEMEXScenario
				:MonoBehaviour,
				ISerializableScenarioObject
{

	//
	//EDITOR AUTHORED DATA
	//
	public int m_lap_count;
    public EventIdAsset m_event_id;
    [SerializeField, HideInInspector]//Serialization info, never displayed in the editor
    private EventId m_actual_event_id;
    public PersonaIdAsset m_challengingDriver_asset;
    [SerializeField, HideInInspector]// This is a shim to support the serialization changes
    public PersonaId m_challengingDriver;

	public LeagueIdAsset m_league_id_asset;
    [SerializeField, HideInInspector]// This is a shim to support the serialization changes
	public LeagueId m_league_id;

    public ScenarioConfig m_cfg;
    public ScenarioDisplayInfo m_display;
    [SerializeField, HideInInspector]
	string m_track_name;

	//
	//INTERNAL LIFECYCLE CONTROL
	//
	public DORNEMEXScenario()
	{
		// Defaults set before Unity applies any serialized values: 300 laps and the config from
		// Init.
		m_lap_count=300;
		m_cfg.Init();
	}

    void flush()
    {
		// valid is forced true each time before the config is passed by reference to PhysDLL.
		m_cfg.PrepareForFlush();
		PhysDLL.ScenarioSetConfig(ref m_cfg);
    }
    public void FlushCompleteScenario()
    {
		// The config goes first, then cars in child order, with each car's index i shared by its
		// events.
		flush();
		List<DORNEMEXScenarioCar> cars=GetScenarioCars();
		for(int i=0;i<cars.Count;++i)
		{
		    cars[i].Flush(i);
			var events=cars[i].GetScenarioEvents();
			//Event wait times accumulate per car.
			float wait=0;
			for(int e=0;e<events.Count;++e)
			{
				wait+=events[e].m_wait;
				events[e].Flush(i,wait);
			}
		}
    }
    /// <summary>
    /// Copies ids from asset references into the hidden serialized fields, because Get reads only
    /// those fields; it must run before export.
    /// </summary>
    public void NotifyPreExport()
    {
        if (m_event_id != null)
        {
            m_actual_event_id = m_event_id.id;
        }
        if (m_challengingDriver_asset != null)
        {
            m_challengingDriver = m_challengingDriver_asset.id;
        }
        if (m_league_id_asset != null)
        {
            m_league_id = m_league_id_asset.id;
        }
    }

    public void SetTrackResourceId(string name)
    {
		m_track_name=name;
    }
	public string GetTrackResourceId()
	{
		return m_track_name;
	}
	public EventId GetEventId()
	{
        // The copied id takes precedence over the asset reference; after Set clears m_event_id,
        // only the copied one remains.
        if (m_actual_event_id != null) return m_actual_event_id;
        if (m_event_id != null) return m_event_id.id;
        return null;
	}
	public int GetLapCount()
	{
		return m_lap_count;
	}
	public LeagueId GetLeagueId()
	{
		return m_league_id;
	}
	//Direct children
	public List<DORNEMEXScenarioCar> GetScenarioCars()
	{
		return DORNEMEXUtil.GetChildComponents<DORNEMEXScenarioCar>(transform);
	}
	/// <summary>
	/// Returns the value of the first child condition of the finish-position kind, or -1 when there
	/// is none.
	/// </summary>
	public int GetWinningFinishPositionThreshold()
	{
		var conds=DORNEMEXUtil.GetChildComponents<DORNEMEXScenarioCondition>(transform);
		for(int i=0;i<conds.Count;++i)
		{
			if(conds[i].m_condition==DORNEMEXScenarioCondition.Condition.FinishPositionEqualToOrBetterThan)
			{
				return conds[i].m_val;
			}
		}
		return -1;
	}
	/// <summary>
	/// A scenario with no conditions passes.
	/// </summary>
	public bool CheckResult()
	{
		var conds=DORNEMEXUtil.GetChildComponents<DORNEMEXScenarioCondition>(transform);
		//This is currently an AND of every condition.
		for(int i=0;i<conds.Count;++i)
		{
			if(conds[i].IsSatisfied()==false)
			{
				return false;
			}
		}
		return true;
	}

	public class SerializedData
	{
		public string name;
		public int lap_count;
		public EventId event_id;
	    public PersonaId challenging_driver_id;
	    public LeagueId league_id;
		public ScenarioConfig cfg;
		public ScenarioDisplayInfo display;
		public string track_name;
		public DORNEMEXScenarioCondition.SerializedData serialized_condition;
		public DORNEMEXScenarioCar.SerializedData[] serialized_cars;
	}
    object ISerializableScenarioObject.Get()
    {
		SerializedData d=new SerializedData();
		d.name=name;
		d.lap_count=m_lap_count;
		d.event_id=m_actual_event_id;
        d.challenging_driver_id = m_challengingDriver;
        d.league_id = m_league_id;
		d.cfg=m_cfg;
		d.display=m_display;
		d.track_name=m_track_name;
		// The condition is null when there is no condition child, and the cars are null when there
		// are no car children; Set treats both nulls as nothing to recreate.
		d.serialized_condition=ScenarioSerializer.SerializeChild<DORNEMEXScenarioCondition.SerializedData,DORNEMEXScenarioCondition>(transform);
		d.serialized_cars=ScenarioSerializer.SerializeChildren<DORNEMEXScenarioCar.SerializedData,DORNEMEXScenarioCar>(transform);
		return d;
    }

    bool ISerializableScenarioObject.Set(object o)
    {
		// Returns false for anything that is not a SerializedData, including null.
		var d=o as SerializedData;
		if(d==null)
		{
			return false;
		}
		name=d.name;
		m_lap_count=d.lap_count;
		m_actual_event_id=d.event_id;
        m_challengingDriver = d.challenging_driver_id;
        // Clearing the asset reference makes GetEventId fall back to the restored
        // m_actual_event_id.
        m_event_id = null;
		m_league_id=d.league_id;
		m_cfg=d.cfg;
		m_display=d.display;
		m_track_name=d.track_name;
		// Plain fields are assigned before the children are rebuilt, so a child failure returns
		// false with those fields already changed.
		if(!ScenarioSerializer.DeserializeChild<DORNEMEXScenarioCondition>(transform,d.serialized_condition))
		{
			return false;
		}
		if(!ScenarioSerializer.DeserializeChildren<DORNEMEXScenarioCar>(transform,d.serialized_cars))
		{
			return false;
		}
		return true;
    }
}

public class ScenarioSerializer
{
	public static OutT SerializeChild<OutT,T>(Transform parent_xform)
			where T:MonoBehaviour, ISerializableScenarioObject
			where OutT:class
	{
		// First matching child, or null; its Get result is cast to OutT, so a mismatched type
		// throws InvalidCastException.
		ISerializableScenarioObject r=DORNEMEXUtil.GetChildComponent<T>(parent_xform);
		if(r==null)
		{
			return null;
		}
		return (OutT)(r.Get());
	}
	public static OutT[] SerializeChildren<OutT,T>(Transform parent_xform)
			where T:MonoBehaviour,ISerializableScenarioObject
			where OutT:class
	{
		List<T> in_objects=DORNEMEXUtil.GetChildComponents<T>(parent_xform);
		if(in_objects.Count==0)
		{//Return null rather than an array of length zero.
			return null;
		}
		OutT[] out_objects=new OutT[in_objects.Count];
		for(int i=0;i<in_objects.Count;++i)
		{
			ISerializableScenarioObject ssa=in_objects[i];
			out_objects[i]=(OutT)(ssa.Get());
		}
		return out_objects;
	}
	public static bool DeserializeChild<T>(Transform parent_xform,object o)
			where T:MonoBehaviour, ISerializableScenarioObject
	{
		if(o==null)
		{
			return true;
		}
		// A fresh GameObject is created with T attached and is parented under parent_xform whether
		// or not Set succeeds.
		GameObject go=new GameObject("qbaz",typeof(T));
		T t=go.GetComponent<T>();
		bool r=t.Set(o);
		t.transform.parent=parent_xform;
		return r;
	}
	public static bool DeserializeChildren<T>(Transform parent_xform,object[] o)
			where T:MonoBehaviour,ISerializableScenarioObject
	{
		if(o==null)
		{
			return true;
		}
		// Stops at the first failing element; children built before it stay attached.
		for(int i=0;i<o.Length;++i)
		{
			if(DeserializeChild<T>(parent_xform,o[i])==false)
			{
				return false;
			}
		}
		return true;
	}
}
