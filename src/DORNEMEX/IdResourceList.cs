/*
 * A resource list that also keeps an id-to-element dictionary, filled on enable by running
 * base.OnEnable and then passing the list to fill_dict. GetById returns default, which is null for
 * reference types, for unknown ids.
 */
using System;
using System.Collections.Generic;



namespace DORNEMEX
{
	public abstract class IdResourceList<TBase, TExposed, TId> : ResourceList<TBase, TExposed> where TBase : TExposed where TExposed : IIdResourceType<TId> where TId : IEquatable<TId>
	{
		protected override void OnEnable()
		{
			base.OnEnable();

			transform_list( fill_dict );
		}


		private void fill_dict( IList<TExposed> list )
		{
			if ( list != null )
			{
				foreach ( TExposed element in list )
				{
					// Null elements are skipped. If two elements share an id, the later one
					// overwrites the earlier one.
					if ( element != null ) { m_dict[element.id] = element; }
				}
			}
		}


		public TExposed GetById( TId id )
		{
			if ( m_dict.ContainsKey( id ) ) { return m_dict[id]; }
			return default( TExposed );
		}


		private IDictionary<TId, TExposed>  m_dict = new Dictionary<TId, TExposed>();
	}
}
