/*
 * Serves as a visual package named after its game object, holding an editor-filled array of
 * visuals. Cleanup drops null entries and sorts the rest by object name with culture-sensitive
 * string.Compare.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Overlay;

public class VisualCollection : MonoBehaviour, IVisualPackage
{
	[SerializeField]
	private VisualComponent[] m_elem;

	string IVisualPackage.GetName()
	{
		return name;
	}

	IEnumerable<IVisual> IVisualPackage.GetVisuals()
	{
		return m_elem;
	}

	public void Cleanup()
	{
		var l = new List<VisualComponent>();
		for (int i = 0; i < m_elem.Length; i++)
		{
			if (m_elem[i] == null)
			{
				continue;
			}
			l.Add(m_elem[i]);
		}
		l.Sort((VisualComponent a, VisualComponent b) => { return string.Compare(a.name, b.name); });
		m_elem = l.ToArray();
	}
}
