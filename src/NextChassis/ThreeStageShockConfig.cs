using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NextChassis
{
	/// <summary>
	/// A shock absorber's force curve in three stages, as four nodes of shaft speed and the
	/// force at that speed, slowest first.
	/// </summary>
	public class ThreeStageShockConfig : MonoBehaviour
	{
		public const int NODE_COUNT = 4;

		[Serializable]
		[StructLayout( LayoutKind.Sequential )]
		public struct Node
		{
			public float speed;
			public float force;
		}

		public Node[]		nodes = new Node[NODE_COUNT];

		/// <summary>
		/// Fails unless there are exactly four nodes in order of speed.
		/// </summary>
		public NSExport.Error Export( ref NSExport.ShockConfig dst )
		{
			if ( nodes == null || nodes.Length != NODE_COUNT )
			{
				return NSExport.MakeError( string.Format( "needs {0} nodes.", NODE_COUNT ) );
			}
			for ( int i = 1; i < NODE_COUNT; ++i )
			{
				if ( nodes[i].speed < nodes[i - 1].speed )
				{
					return NSExport.MakeError( "nodes out of order." );
				}
			}
			dst.threestage_nodes = (Node[])nodes.Clone();
			return null;
		}
	}
}
