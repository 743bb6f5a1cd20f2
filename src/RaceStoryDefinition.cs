/*
 * Race story definition asset carrying a title, description, chance, effect, float parameter and
 * category, all read through explicit interface methods.
 */
using System;
using UnityEngine;
using DORNEMEX;

[Serializable]
[CreateAssetMenu(fileName = "NewRaceStory.asset", menuName = "DORNEMEX/Race Story/Race Story Definition")]
public class RaceStoryDefinition : ScriptableObject, IRaceStoryDefinition
{
	[SerializeField]
	private string m_title;

	[SerializeField]
	private RaceStoryCategory m_category;

	[SerializeField]
	private string m_desc;

	[SerializeField]
	private int m_chance;

	[SerializeField]
	private RaceStoryEffect m_effect;

	[SerializeField]
	private float m_param;

	/// <summary>
	/// Registration happens only in play mode and only when a category is set; each Awake adds this
	/// definition once, and this is how the category's story list gets filled.
	/// </summary>
	void Awake()
	{
		// Register this story with the category
		if (Application.isPlaying && m_category != null)
		{
			m_category.AddStory(this);
		}
	}

	int IRaceStoryDefinition.GetChance()
	{
		return m_chance;
	}
	string IRaceStoryDefinition.GetTitle()
	{
		return m_title;
	}
	string IRaceStoryDefinition.GetDesc()
	{
		return m_desc;
	}
	RaceStoryEffect IRaceStoryDefinition.GetEffect()
	{
		return m_effect;
	}
	float IRaceStoryDefinition.GetParam()
	{
		return m_param;
	}
	IRaceStoryCategory IRaceStoryDefinition.GetCategory()
	{
		return m_category;
	}

}
