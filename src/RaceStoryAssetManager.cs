/*
 * Holds every race story definition and, when play starts, builds a list of their distinct
 * categories; both are exposed read-only through the race story manager interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[Serializable]
[CreateAssetMenu(fileName = "RaceStoryAssetManager.asset", menuName = "DORNEMEX/Race Story/Race Story Asset Manager")]
public class RaceStoryAssetManager : ScriptableObject, IRaceStoryAssetManager
{
	[SerializeField]
	private RaceStoryDefinition[] m_storyDefs;

	private List<IRaceStoryCategory> m_categories = new List<IRaceStoryCategory>(16);

	void Awake()
	{
		// scan the entry array for category mappings
		// and generate a list of all the catageories

		if (!Application.isPlaying) { return; }
		if (m_storyDefs == null) { return; }

		// Categories are added in order of first appearance, and the Contains check keeps each one
		// only once.
		for (int i = 0; i < m_storyDefs.Length; ++i)
		{
			// The cast is needed because GetCategory is implemented explicitly on the definition.
			var cat = ((IRaceStoryDefinition)m_storyDefs[i]).GetCategory();
			if (!m_categories.Contains(cat))
			{
				m_categories.Add(cat);
			}
		}
	}

	IList<IRaceStoryDefinition> IRaceStoryAssetManager.GetStoryDefs()
	{
		// Array covariance lets the definition array be viewed as the interface type without
		// copying.
		IRaceStoryDefinition[] s = m_storyDefs;
		return Array.AsReadOnly(s);
	}

	IList<IRaceStoryCategory> IRaceStoryAssetManager.GetCategories()
	{
		return m_categories.AsReadOnly();
	}
}
