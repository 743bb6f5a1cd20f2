/*
 * Race story category asset with a name, chance, apply time and flags, plus a runtime list of the
 * story definitions that register themselves through AddStory. That list is not serialized, so
 * RaceStoryDefinition.Awake fills it again on each load. GetMaximumInstances works out an instance
 * cap from the flags and the current car counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[Serializable]
[CreateAssetMenu(fileName = "NewRaceStoryCategory.asset", menuName = "DORNEMEX/Race Story/Race Story Category")]
public class RaceStoryCategory : ScriptableObject, IRaceStoryCategory
{
	[SerializeField]
	private string m_name;

	[SerializeField]
	private int m_chance;

	[SerializeField]
	private RaceStoryApplyTime m_applyTime;

	[SerializeField]
	private RaceStoryCategoryFlags m_flags;

	private List<IRaceStoryDefinition> m_story_defs = new List<IRaceStoryDefinition>(32);
	public const int INFINITE_INSTANCES = 999;

	/// <summary>
	/// Returns true only when every bit of f is set, so a combined mask needs all its flags; an
	/// empty mask always returns true.
	/// </summary>
	bool has_flag(RaceStoryCategoryFlags f)
	{
		return (m_flags & f) == f;
	}

	public void AddStory(IRaceStoryDefinition def)
	{
		m_story_defs.Add(def);
	}

	string IRaceStoryCategory.GetName()
	{
		return m_name;
	}

	int IRaceStoryCategory.GetChance()
	{
		return m_chance;
	}

	int IRaceStoryCategory.GetMaximumInstances()
	{
		// The cap starts at INFINITE_INSTANCES, so with no flags set the result is 999; each set
		// flag passes it through iMin with the angry car count, the friend car count or 1.
		int i = INFINITE_INSTANCES;
		if (has_flag(RaceStoryCategoryFlags.REQ_RIVAL))
		{
			int c = RaceStoryUtil.GetAngryCarCount();
			i = DORNEMEXMath.iMin(i, c);
		}

		if (has_flag(RaceStoryCategoryFlags.REQ_FRIEND))
		{
			int c = RaceStoryUtil.GetFriendCarCount();
			i = DORNEMEXMath.iMin(i, c);
		}

		if (has_flag(RaceStoryCategoryFlags.EXCLUSIVE))
		{
			i = DORNEMEXMath.iMin(i, 1);
		}

		return i;
	}


	RaceStoryApplyTime IRaceStoryCategory.GetApplyTime()
	{
		return m_applyTime;
	}
	bool IRaceStoryCategory.HasFlag(RaceStoryCategoryFlags f)
	{
		return has_flag(f);
	}

	IList<IRaceStoryDefinition> IRaceStoryCategory.GetStoryDefs()
	{
		return m_story_defs.AsReadOnly();
	}

}
