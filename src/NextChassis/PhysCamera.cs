/*
 * Holds one car's camera setups: fixed on-car views, chase camera assets, spring chase cameras,
 * on-car TV cameras and a rear-view mirror camera. Export turns each setup into a PhysType config
 * and hands it to an ICameraReceiver. The position and rotation of each scene camera are given
 * relative to the gfx_model transform. Any setup missing a camera it requires is skipped without
 * error, so the receiver only hears about configured views. InitializeDLL runs Export with a
 * receiver that forwards every call to PhysDLL. ApplyRearViewMirrorCameraProperties copies the
 * mirror camera's settings onto another camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NextChassis
{

	/// <summary>Configures camera stuff (views)</summary>
	public class PhysCamera : MonoBehaviour
	{

		[Tooltip("Formerly configured as 'head position'")]
		[SerializeField]
		private FixedOnCarCamera in_car;
		[SerializeField]
		private FixedOnCarCamera hood;
		[SerializeField]
		private FixedOnCarCamera alt_hood;
		[SerializeField]
		private FixedOnCarCamera bumper;

		[SerializeField]
		//PhysChaseCameraAsset original jankiness switch cam, same as default near until compatibility break
		private PhysChaseCameraAsset near_chase;
		[SerializeField]
		private PhysChaseCameraAsset alt_chase;
		[SerializeField]
		private PhysChaseCameraAsset rear_chase;
		/// <summary>
		/// Only cam is required. accel_cam and decel_cam may each be left null, and the matching
		/// stage is then sent as disabled.
		/// </summary>
		[Serializable]
		public class NewChaseCamera
		{
			public Camera cam;
			public float accel_g;
			public Camera accel_cam;
			public float decel_g;
			public Camera decel_cam;
			public float min_height_above_terrain;
			public float bz_effect_f = 0.5f;
			public bool rear_chase;
		}
		[SerializeField]
		//New mechanical spring switch cam, near by default
		private NewChaseCamera new_chase;
		[SerializeField]
		private NewChaseCamera alt_new_chase;

		[SerializeField]
		private Camera rear_view_mirror;

		/// <summary>
		/// min_look_deg and max_look_deg are sent unchanged as look_min and look_max, so they stay
		/// in degrees.
		/// </summary>
		[Serializable]
		public class OnCarTVCamera
		{
			public Camera cam;
			public float min_look_deg;
			public float max_look_deg;
			public PhysType.OnCarTVCameraConfig.CarGFX car_gfx;
		}
		/// <summary>
		/// Entries are sent to the receiver in list order, one add call each.
		/// </summary>
		[SerializeField]
		private List<OnCarTVCamera> on_car_tv_cameras;




		/// <summary>
		/// Both forward_cam and look_rear_cam must be set; if either is missing, the whole view is
		/// skipped. sideways_look_offset is sent as a raw vector and is not moved into model space.
		/// </summary>
		[Serializable]
		public class FixedOnCarCamera
		{
			public Camera forward_cam;
			public Camera look_rear_cam;
			public Vector3 sideways_look_offset;
		}

		/// <summary>
		/// Position comes from InverseTransformPoint, so it includes gfx_model's scale. Rotation is
		/// the inverse of the model's rotation times the camera's world rotation. For example, a
		/// model turned 90° about Y and a camera with that same world rotation give an identity
		/// rotation. fov is the camera's vertical field of view.
		/// </summary>
		private static PhysType.CameraProperties get_cam_props(Transform gfx_model, Camera cam)
		{
			var p = new PhysType.CameraProperties();
			p.pos = new CalmeNo.Point3D(gfx_model.InverseTransformPoint(cam.transform.position));
			p.rot = new CalmeNo.Quat(Quaternion.Inverse(gfx_model.rotation) * cam.transform.rotation);
			p.fov = cam.fieldOfView;
			return p;
		}

		/// <summary>
		/// Does nothing when src or its main cam is null. Otherwise it sends one config for camera
		/// type t.
		/// </summary>
		private static void set_dll_new_chase_cam(ICameraReceiver rc, PhysType.CameraTypeEnum t, Transform gfx_model,  NewChaseCamera src)
		{
			if (src == null || src.cam == null) {
				return;
			}
			var dst = new PhysType.NewChaseCameraConfig();
			dst.cfg = get_cam_props(gfx_model, src.cam);
			if (src.accel_cam != null) {
				dst.accel.g = src.accel_g;
				dst.accel.cfg = get_cam_props(gfx_model, src.accel_cam);
			} else {
				// When a stage camera is missing, MakeDisabled replaces the stage, and the
				// matching accel_g or decel_g value is not read.
				dst.accel = PhysType.NewChaseCameraConfig.AccelConfig.MakeDisabled();
			}
			if (src.decel_cam != null) {
				dst.decel.g = src.decel_g;
				dst.decel.cfg = get_cam_props(gfx_model, src.decel_cam);
			} else {
				dst.decel = PhysType.NewChaseCameraConfig.AccelConfig.MakeDisabled();
			}
			dst.min_height_above_terrain = src.min_height_above_terrain;
			dst.bz_effect_f = src.bz_effect_f;
			dst.rear_chase = src.rear_chase;
			rc.CameraSetNewChaseCameraConfig(t, dst);
		}

		/// <summary>
		/// Chase assets hold plain numbers rather than scene cameras, so this path needs no
		/// gfx_model. A null asset sends nothing.
		/// </summary>
		private static void set_dll_chase_cam(ICameraReceiver rc, PhysType.CameraTypeEnum t, PhysChaseCameraAsset src)
		{
			if (src == null) {
				return;
			}
			var dst = new PhysType.ChaseCameraConfig();
			dst.rear_dy = src.rear_dy;
			dst.look_height = src.look_height;
			dst.dist = src.dist;
			dst.min_height = src.min_height;
			dst.extra_height = src.extra_height;
			dst.fov = src.fov;
			dst.world_up = src.world_up;
			rc.CameraSetChaseCameraConfig(t, dst);
		}

		private static void set_dll_fixed_oncar_cam(ICameraReceiver rc, PhysType.CameraTypeEnum t, Transform gfx_model,  FixedOnCarCamera src)
		{
			// The view is sent only when both cameras exist; half a setup is dropped.
			if (src == null || src.forward_cam == null || src.look_rear_cam == null) {
				return;
			}
			var dst = new PhysType.FixedOnCarCameraConfig();
			dst.forward_cam = get_cam_props(gfx_model, src.forward_cam);
			dst.look_rear_cam = get_cam_props(gfx_model, src.look_rear_cam);
			dst.sideways_look_offset = new CalmeNo.Point3D(src.sideways_look_offset);
			rc.CameraSetFixedOnCarCameraConfig(t, dst);
		}

		/// <summary>
		/// A null list sends nothing and an entry without a camera is skipped. Each Export call passes
		/// the other entries to the add method again.
		/// </summary>
		private static void set_dll_oncar_tv_cams(ICameraReceiver rc, List<OnCarTVCamera> l, Transform gfx_model)
		{
			if (l == null) {
				return;
			}
			// Each entry is converted on its own, so one empty entry does not stop the ones after
			// it.
			for (int i = 0; i < l.Count; ++i) {
				var src = l[i];
				if (src == null || src.cam == null) {
					continue;
				}
				var dst = new PhysType.OnCarTVCameraConfig();
				dst.cam = get_cam_props(gfx_model, src.cam);
				dst.look_min = src.min_look_deg;
				dst.look_max = src.max_look_deg;
				dst.car_gfx = src.car_gfx;
				rc.CameraAddOnCarTVCameraConfig(dst);
			}

		}




		//Call OnEnable as sometimes this value isn't filled in from speed cemra prefab change
		public void ApplyRearViewMirrorCameraProperties(Camera dst)
		{
			// rear_view_mirror must be assigned. Only local position and rotation are copied, so
			// dst matches the mirror only under an equivalent parent.
			dst.farClipPlane = rear_view_mirror.farClipPlane;
			dst.nearClipPlane = rear_view_mirror.nearClipPlane;
			dst.fieldOfView = rear_view_mirror.fieldOfView;
			dst.transform.localPosition = rear_view_mirror.transform.localPosition;
			dst.transform.localRotation = rear_view_mirror.transform.localRotation;
		}

		/// <summary>
		/// Lets Export feed a target other than PhysDLL. It has three setters keyed by camera type
		/// and one add call for TV cameras.
		/// </summary>
		public interface ICameraReceiver {
			void CameraSetChaseCameraConfig(PhysType.CameraTypeEnum t, PhysType.ChaseCameraConfig p);
			void CameraSetNewChaseCameraConfig(PhysType.CameraTypeEnum t, PhysType.NewChaseCameraConfig p);
			void CameraSetFixedOnCarCameraConfig(PhysType.CameraTypeEnum t, PhysType.FixedOnCarCameraConfig p);
			void CameraAddOnCarTVCameraConfig(PhysType.OnCarTVCameraConfig p);
		}

		/// <summary>
		/// Holds no state; each method passes its arguments unchanged to the matching PhysDLL
		/// static method.
		/// </summary>
		private class PhysDLLCameraReceiver : ICameraReceiver {

			void ICameraReceiver.CameraSetChaseCameraConfig(PhysType.CameraTypeEnum t, PhysType.ChaseCameraConfig p)
			{
				PhysDLL.CameraSetChaseCameraConfig(t, p);
			}

			void ICameraReceiver.CameraSetNewChaseCameraConfig(PhysType.CameraTypeEnum t, PhysType.NewChaseCameraConfig p)
			{
				PhysDLL.CameraSetNewChaseCameraConfig(t, p);
			}

			void ICameraReceiver.CameraSetFixedOnCarCameraConfig(PhysType.CameraTypeEnum t, PhysType.FixedOnCarCameraConfig p)
			{
				PhysDLL.CameraSetFixedOnCarCameraConfig(t, p);
			}

			void ICameraReceiver.CameraAddOnCarTVCameraConfig(PhysType.OnCarTVCameraConfig p)
			{
				PhysDLL.CameraAddOnCarTVCameraConfig(p);
			}

		}

		/// <summary>
		/// Sends the four fixed views, then the three chase assets, then the TV cameras, then the
		/// two spring chase cameras. Each helper returns early on missing input, so an unset slot
		/// never blocks the slots after it.
		/// </summary>
		public void Export(ICameraReceiver rc, Transform gfx_model)
		{
			set_dll_fixed_oncar_cam(rc, PhysType.CameraTypeEnum.CAMERA_IN_CAR, gfx_model, in_car);
			set_dll_fixed_oncar_cam(rc, PhysType.CameraTypeEnum.CAMERA_HOOD, gfx_model, hood);
			set_dll_fixed_oncar_cam(rc, PhysType.CameraTypeEnum.CAMERA_ALT_HOOD, gfx_model, alt_hood);
			set_dll_fixed_oncar_cam(rc, PhysType.CameraTypeEnum.CAMERA_BUMPER, gfx_model, bumper);
			set_dll_chase_cam(rc, PhysType.CameraTypeEnum.CAMERA_NEAR_CHASE, near_chase);
			set_dll_chase_cam(rc, PhysType.CameraTypeEnum.CAMERA_ALT_CHASE, alt_chase);
			set_dll_chase_cam(rc, PhysType.CameraTypeEnum.CAMERA_REAR_CHASE, rear_chase);
			set_dll_oncar_tv_cams(rc, on_car_tv_cameras, gfx_model);
			set_dll_new_chase_cam(rc, PhysType.CameraTypeEnum.CAMERA_NEW_CHASE0, gfx_model, new_chase);
			set_dll_new_chase_cam(rc, PhysType.CameraTypeEnum.CAMERA_NEW_CHASE1, gfx_model, alt_new_chase);
		}

		/// <summary>
		/// Creates a new stateless receiver on each call and exports straight into PhysDLL.
		/// </summary>
		public void InitializeDLL(Transform gfx_model)
		{
			var rc = new PhysDLLCameraReceiver();
			Export(rc, gfx_model);
		}

	}

}
