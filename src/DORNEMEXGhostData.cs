/*
 * Stores a ghost lap as points in this object's local space, plus a lap time. GetGhostPoints
 * returns clones converted with the current transform, so moving the object moves the ghost
 * without changing the stored list; an empty or missing list yields null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXGhostData : MonoBehaviour {
	
	[Serializable]
	public class GhostPoint {
		
		public Vector3 p;
		public Vector3 v;
		
		public GhostPoint( Vector3 loc , Vector3 vel ) {
			p = loc;
			v = vel;
		}
		
		public void XFormToLocal( Transform t ) {
			
			p = t.InverseTransformPoint( p );
			v = t.InverseTransformVector( v );
			
		}
		
		public void XFormToWorld( Transform t ) {
			
			p = t.TransformPoint( p );
			v = t.TransformVector( v );
			
		}
		
		public GhostPoint Clone() {
			return new GhostPoint( p , v );
		}
		
	}
	
	[SerializeField] List<GhostPoint> m_p;
	[SerializeField] float m_laptime;
	
	public GhostPoint[] GetGhostPoints() {
		
		if ( m_p == null || m_p.Count == 0 ) {
			return null;
		}
		
		var ret = new GhostPoint[ m_p.Count ];
		
		for ( int i = 0 ; i < m_p.Count ; ++i ) {
			ret[i] = m_p[i].Clone();
			ret[i].XFormToWorld( transform );
		}
		
		return ret;
		
	}
	
	public float GetLapTime() {
		return m_laptime;
	}
	
}
