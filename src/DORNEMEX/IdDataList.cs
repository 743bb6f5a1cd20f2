/*
 * Adds lookup by id to a data list by passing it to the wrapped resource list. ContainsId treats
 * an id as present whenever that lookup returns non-null.
 */
using System;



namespace DORNEMEX
{
	public class IdDataList<TResourceList, TBase, TExposed, TId> : DataList<TResourceList, TBase, TExposed> where TResourceList : IdResourceList<TBase, TExposed, TId> where TBase : TExposed where TExposed : IIdResourceType<TId> where TId : IEquatable<TId>
	{
		public IdDataList( TResourceList rl ) : base( rl ) {}


		public virtual TExposed GetById( TId id )
		{
			return m_rl.GetById( id );
		}


		public virtual bool ContainsId( TId id )
		{
			return GetById( id ) != null;
		}
	}
}
