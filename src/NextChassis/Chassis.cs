/*
 * Car body component that ties together the physics asset, the camera setup, the body mesh and the
 * suspension. Its Export fills an NSExport.Chassis in order: first the suspension, then chassis
 * info, which covers drop height and model offset and extents. The solid-rear-axle flag and an
 * optional Panhard bar come after that. Any failure returns at once, wrapped with a context
 * prefix. Model extents are not read from the mesh during export. CacheModelExtentFromMesh must
 * have stored them in the serialized `m_model_extents` first, or export fails on implausibly small
 * bounds.
 */
using UnityEngine;

namespace NextChassis
{
	public class Chassis : MonoBehaviour
	{
		public CarPhysicsAsset			m_car_physics;
		public PhysCamera				m_cameras;

		public MeshFilter				m_model = null;

		/// <summary>
		/// Mesh bounds cached by CacheModelExtentFromMesh and serialized with the object. Export
		/// reads this copy rather than the live mesh.
		/// </summary>
		[HideInInspector][SerializeField] public Bounds				m_model_extents;

		public Suspension				m_suspension;

		public GarageRequirements		m_garage;

		public float					m_drop_height = 0.5f;

#region Export
		/// <summary>
		/// Any axis under 10 cm counts as too small. Example: a size of (1.8, 0.05, 4.2) is
		/// rejected because y &lt; 0.1. Default-constructed zero Bounds are always rejected this
		/// way.
		/// </summary>
		private static bool are_bounds_implausibly_small( Bounds b )
		{
			return b.size.x < 0.1f || b.size.y < 0.1f || b.size.z < 0.1f;
		}

		/// <summary>
		/// Stores the model's world position as the graphics offset and shifts the cached bounds by
		/// it. Example: position (0,0.3,0) and bounds min (-1,-0.5,-2) give min_extent
		/// (-1,-0.2,-2). Returns null on success.
		/// </summary>
		private static NSExport.Error export_modelinfo( ref NSExport.ModelInfo dst, MeshFilter mesh_filter, Bounds ext )
		{
			if ( mesh_filter == null )
			{
				return NSExport.MakeError( "No model is attached?" );
			}

			if ( are_bounds_implausibly_small( ext ) )
			{
				return NSExport.MakeError( "Model extents are implausibly small." );
			}

			dst.gfx_offset = mesh_filter.transform.position;
			dst.min_extent = ext.min + dst.gfx_offset;
			dst.max_extent = ext.max + dst.gfx_offset;

			return null;
		}
#endregion

		/// <summary>
		/// Returns an error message or null on success. The bounds are copied only after the same
		/// 10 cm check that export applies.
		/// </summary>
		public string CacheModelExtentFromMesh()
		{
			if ( m_model == null )
			{
				return "No model";
			}

			Mesh msh = m_model.sharedMesh;

			if ( msh == null )
			{
				return "No mesh";
			}

			if ( msh.bounds.size.x < 0.1f || msh.bounds.size.y < 0.1f || msh.bounds.size.z < 0.1f )
			{
				return "Implausibly small extents on this mesh....?";
			}

			m_model_extents = msh.bounds;
			return null;
		}

		public bool CanExport()
		{
			return m_suspension != null && m_suspension.CanExport();
		}

		public void ExportCameras( PhysCamera.ICameraReceiver rc )
		{
			m_cameras.Export( rc, m_model.transform );
		}

		public void InitializeDLLCameraSystem()
		{
			m_cameras.InitializeDLL( m_model.transform );
		}

		public void ApplyRearViewMirrorCameraProperties( Camera dst )
		{
			m_cameras.ApplyRearViewMirrorCameraProperties( dst );
		}

		/// <summary>
		/// The suspension is exported before chassis info. Errors carry their path, e.g. a failure
		/// inside the Panhard export reads "Suspension/Panhard:[...]".
		/// </summary>
		public NSExport.Error Export( NSExport.Chassis dst )
		{
			if ( m_suspension == null )
			{
				return NSExport.MakeError( "No suspension." );
			}

			dst.suspension = new NSExport.Suspension();
			NSExport.Error adv_error = m_suspension.Export( dst.suspension );
			if ( adv_error != null )
			{
				return NSExport.WrapError( "Suspension", adv_error );
			}

			// The info object is created fresh. Without a Panhard bar, `panhard_bar` therefore
			// keeps its default value, with `present` false.
			dst.info = new NSExport.ChassisInfo();

			dst.info.drop_height = m_drop_height;

			adv_error = export_modelinfo( ref dst.info.model_info, m_model, m_model_extents );
			if ( adv_error != null )
			{
				return NSExport.WrapError( "ModelInfo", adv_error );
			}

			dst.info.solid_rear_axle = m_suspension.solid_rear_axle;
			if ( m_suspension.Panhard != null )
			{
				adv_error = m_suspension.Panhard.Export( ref dst.info.panhard_bar );
				if ( adv_error != null )
				{
					return NSExport.WrapError( "Suspension/Panhard", adv_error );
				}
			}

			return null;
		}

		/// <summary>
		/// Falls back to the origin when no model is attached instead of failing.
		/// </summary>
		public Vector3 GetCarBodyModelOffset()
		{
			if ( m_model == null )
			{
				return Vector3.zero;
			}
			return m_model.transform.position;
		}

		public Suspension GetSuspension()
		{
			return m_suspension;
		}

		public GarageRequirements GetGarageRequirements()
		{
			return m_garage;
		}

		public CarPhysicsAsset GetCarPhysicsAsset()
		{
			return m_car_physics;
		}
	}
}
