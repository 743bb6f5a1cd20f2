/*
 * Asset form of a ghost lap, serialized by both Unity and Json.NET, whose points also carry
 * heading, ground contact and driver inputs. Static helpers treat a point array as a closed loop:
 * one lists ribbon vertices around it, one the triangles joining them, and one its length; lap
 * time is estimated from distances and speeds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXGhostDataAsset : ScriptableObject {
	
	[Serializable]
	public class GhostPoint {
		
		public Vector3 p;
		public Vector3 v;
		
		public GhostPoint Clone() {
			return (GhostPoint)this.MemberwiseClone();
		}
		
		/// <summary>
		/// on_ground is combined with bitwise AND, so only bits set in both points survive.
		/// </summary>
		public static GhostPoint Interpolate( GhostPoint a , GhostPoint b , float t ) {
			
			GhostPoint ret = new GhostPoint() {
				p = Vector3.Lerp( a.p , b.p , t ),
				v = Vector3.Lerp( a.v , b.v , t ),
				forward = Vector3.Lerp( a.forward , b.forward , t ).normalized,
				on_ground = a.on_ground & b.on_ground,
				steering = Mathf.Lerp( a.steering , b.steering , t ),
				throttle = Mathf.Lerp( a.throttle , b.throttle , t ),
				brake = Mathf.Lerp( a.brake , b.brake , t ),
				ebrake = Mathf.Lerp( a.ebrake , b.ebrake , t )
			};
			
			return ret;
			
		}
		
		public static GhostPoint MakeBogusGhostPoint( Vector3 p , Vector3 v ) {
			
			return new GhostPoint() {
				
				p = p ,
				v = v ,
				forward = Vector3.zero ,
				on_ground = 15u ,
				steering = 0f ,
				throttle = -1f ,
				brake = -1f ,
				ebrake = -1f
				
			};
			
		}
		
		/// <summary>
		/// Points of the other ghost type carry only position and velocity, so the remaining fields
		/// get fixed filler values, with every input at -1.
		/// </summary>
		public static GhostPoint Convert( DORNEMEXGhostData.GhostPoint src ) {
			
			return MakeBogusGhostPoint( src.p , src.v );
			
		}
		
		// extended data
		
		public Vector3 forward;
		public uint on_ground;
		
		public float steering;
		public float throttle;
		public float brake;
		public float ebrake;
		
	}
	
	[JsonProperty]
	[SerializeField] List<GhostPoint> m_p;
	
	[JsonProperty]
	[SerializeField] float m_laptime;
	
	/// <summary>
	/// Vertices alternate between even and odd sides, and the first triangle pair joins the last
	/// pair back to pair 0, closing the loop. E.g. 6 vertices give (4,5,0), (0,5,1), (0,1,2),
	/// (2,1,3), (2,3,4), (4,3,5); an odd last vertex is ignored.
	/// </summary>
	public static void EnumerateStripTris( int strip_vert_count , Action<int,int,int> tri_f ) {
		
		int half_count = ( strip_vert_count / 2 );
		
		int lastl = ( ( half_count - 1 ) * 2 );
		int lastr = ( 1 + ( half_count - 1 ) * 2 );
		
		for ( int i = 0 ; i < half_count ; ++i ) {
			
			int l = i * 2;
			int r = 1 + i * 2;
			
			tri_f( lastl , lastr , l );  // left handed, not right
			tri_f( l , lastr , r );
			
			lastl = l;
			lastr = r;
			
		}
		
	}
	
	public static void EnumerateStripVerts( GhostPoint[] l , float width , Action<Vector3,float,float,bool> vert_f ) {
		
		float dist_accum = 0f;
		
		Vector3 lastp = l[ l.Length - 1 ].p;
		
		// Runs Length+1 times, so point 0 is emitted again with the full loop distance, and the
		// first heading comes from the last point. Each pair gets the distance before its own
		// segment is added; a repeated point gives a zero heading and thus no side offset.
		for ( int i = 0 ; i <= l.Length ; ++i ) {
			
			int ii = ( i % l.Length );
			
			Vector3 p = l[ii].p;
			
			Vector3 fwd = ( p - lastp );
			
			fwd.y = 0;
			fwd = fwd.normalized;
			
			Vector3 rht = new Vector3( fwd.z , 0 , -fwd.x );
			
			float spd = l[ii].v.magnitude;
			
			Vector3 pl = l[ii].p + ( rht * width / 2f );
			vert_f( pl , dist_accum , spd , true );
			
			Vector3 pr = l[ii].p - ( rht * width / 2f );
			vert_f( pr , dist_accum , spd , false );
			
			dist_accum += ( p - lastp ).magnitude;
			
			lastp = p;
			
		}
		
	}
	
	/// <summary>
	/// Includes the segment from the last point back to the first; fewer than two points give 0.
	/// </summary>
	public static float CalculateLength( GhostPoint[] p ) {
		
		if ( p == null || p.Length < 2 ) {
			return 0;
		}
		
		float accum = 0f;
		
		Vector3 lastp = p[ p.Length - 1 ].p;
		
		for ( int i = 0 ; i < p.Length ; ++i ) {
			
			Vector3 curp = p[i].p;
			
			accum += ( curp - lastp ).magnitude;
			
			lastp = curp;
			
		}
		
		return accum;
		
	}
	
	public void PrepareToSave( GhostPoint[] p , float laptime ) {
		
		m_laptime = laptime;
		
		SetPoints( p );
		
	}
	
	public void SetPoints( GhostPoint[] p ) {
		
		// Stores the given point objects themselves in a new list.
		m_p = new List<GhostPoint>( p.Length );
		
		for ( int i = 0 ; i < p.Length ; ++i ) {
			
			m_p.Add( p[i] );
			
		}
		
	}
	
	public GhostPoint[] GetGhostPoints() {
		
		if ( m_p == null || m_p.Count == 0 ) {
			return null;
		}
		
		// ToArray copies the list but not the points, so edits to returned points change the
		// asset's data.
		var ret = m_p.ToArray();
		
		return ret;
		
	}
	
	public void SetLapTimeToCalculatedValue() {
		
		m_laptime = ( CalculateLapTime() );
		
	}
	
	/// <summary>
	/// Sums distance over average speed for each segment, including last back to first; e.g. 10 m
	/// between speeds of 18 and 22 m/s adds 0.5 s. Zero-length segments add nothing.
	/// </summary>
	public float CalculateLapTime() {
		
		float ret = 0;
		
		GhostPoint last = m_p[ m_p.Count - 1 ];
		
		for ( int i = 0 ; i < m_p.Count ; ++i ) {
			
			GhostPoint cur = m_p[ i ];
			
			float d = ( cur.p - last.p ).magnitude;
			float s = ( cur.v.magnitude + last.v.magnitude ) / 2f;
			
			float t = ( d > 0f ) ? d / s : 0f;
			ret += t;
			
			last = cur;
			
		}
		
		return ret;
		
	}
	
	public float GetLapTime() {
		
		return m_laptime;
		
	}
	
}
