/*
 * Asset holding car appearance loader infos. GetById throws when the id is absent, because
 * FindIndex returns -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using DORNEMEX;

[Serializable]
public class MasterCarAppearanceList : ScriptableObject
{
	[SerializeField]
	private List<CarAppearanceLoaderInfo>	m_appearances;

	public CarAppearanceLoaderInfo GetById(CarAppearanceId id) {
		int idx = 0;
		idx = m_appearances.FindIndex(x => x.id == id);
		return m_appearances [idx];
	}
}
