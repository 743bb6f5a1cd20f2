/*
 * Generic asset list that serializes its items as TBase and exposes them as TExposed through
 * Count, an indexer and enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ResourceList<TBase, TExposed> : ScriptableObject, IEnumerable
	where TBase : TExposed
{
	public int Count => m_exp_list.Count;

	[SerializeField]
	private List<TBase> m_list = null;

	private IList<TExposed> m_exp_list = null;
	
	public TExposed this[int i]
	{
		get { return m_exp_list[i]; }
	}

	protected virtual void OnEnable()
	{
		// Stash the list off into another variable in case something wishes to permute
		// the list.
		if (m_list != null)
		{
			// ConvertAll builds a new list, so the exposed view is a separate copy of m_list; when
			// m_list is null, m_exp_list stays null and Count, the indexer and enumeration have no
			// list to read.
			m_exp_list = m_list
				.ConvertAll(x => (TExposed) x)
				.AsReadOnly();
		}
	}

	public IEnumerator GetEnumerator()
	{
		return m_exp_list.GetEnumerator();
	}

	protected delegate void TransformFn(IList<TExposed> list);

	/// <summary>
	/// The delegate receives the read-only view, not m_list.
	/// </summary>
	protected void transform_list(TransformFn transform_fn)
	{
		transform_fn(m_exp_list);
	}

}
