/*
 * Asset holding a serialized list of persona asset warehouse infos, exposed through the map
 * property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MasterPersonaAssetMap : ScriptableObject
{
	[SerializeField]
	private List<PersonaAssetWarehouseInfo> m_map;

	public List<PersonaAssetWarehouseInfo> map {
		get {
			return m_map;
		}
	}
}
