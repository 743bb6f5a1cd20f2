/*
 * Runs tire skid-mark drawing behind the ISkidMaster interface; CreateSkidMaster returns the
 * UnitySkidMaster version. Both versions hook replay status, restart and shuttle events and the
 * game master's new-race-mode event, count cars through AddCar, and read per-wheel contact data
 * from DORNEMEXPhysXProvider on each UpdateSkids call. NativeSkidMaster packs that data into
 * structs and hands it to the native Render library. UnitySkidMaster keeps three
 * DORNEMEXSkidController objects per wheel, picks which may skid from the wheel's surface and
 * flags, and draws all of them on late update. Both add EXTRA_SKID_WIDTH to each configured width.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace DORNEMEX
{

public class SkidMaster
{
	public static ISkidMaster CreateSkidMaster()
	{
		return new UnitySkidMaster();
	}

	/// <summary>
	/// Initialize sends one SkidSettings per surface type to native code, and each UpdateSkids call
	/// sends car and wheel info before letting native code advance the marks.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	private class NativeSkidMaster : ISkidMaster
	{
		public NativeSkidMaster()
		{
		}

		void ISkidMaster.Initialize(TireSkidSettings settings)
		{
			m_px = DORNEMEXPhysXProvider.GetGlobal();
			m_car_count = 0;

			set_skid_settings(SkidType.DIRT, settings.dirt);
			set_skid_settings(SkidType.GRASS, settings.grass);
			set_skid_settings(SkidType.ASPHALT, settings.road);

			var rc = DORNEMEXReplayController.GetGlobal();

			rc.StatusListener += notify_replay_status;
			rc.PlaybackRestartedListener += notify_replay_restarted;
			rc.ShuttleListener += notify_replay_shuttle;

			DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += notify_new_race_mode;
		}

		/// <summary>
		/// Only the count is kept, so update_cars reads cars 0 to m_car_count-1 from the physics
		/// provider whatever car_idx was passed.
		/// </summary>
		void ISkidMaster.AddCar(int car_idx)
		{
			m_car_count++;
		}

		void ISkidMaster.UpdateSkids()
		{
			// Car and wheel info is sent on every call, even when skids are not allowed and native
			// UpdateSkids is skipped.
			update_cars();

			if (m_px.AreSkidsAllowed()) {
				UpdateSkids(Time.deltaTime);
			}
		}

		void ISkidMaster.Destroy()
		{
		}

		private void notify_replay_status(DORNEMEXReplayController.Mode mode)
		{
			ClearSkids();
		}

		private void notify_replay_restarted()
		{
			ClearSkids();
		}

		/// <summary>
		/// Shuttling through the replay idles the marks, while the other three events clear them.
		/// </summary>
		private void notify_replay_shuttle(float dt)
		{
			IdleSkids();
		}

		private void notify_new_race_mode(PhysType.RaceMode rm)
		{
			ClearSkids();
		}

		private void update_cars()
		{
			for (int i = 0; i < m_car_count; i++) {
				var cp = m_px.GetCarPacket(i);
				var car_x = m_px.GetCarTransform(i);

				var carinfo = new CarInfo();
				carinfo.flags = 0;

				if (m_px.IsCarEnabled(i))
					carinfo.flags |= (int)CarFlags.ACTIVE;

				if ((cp.status_flags & (uint)PhysType.LPSF.LPSF_TELEPORTED) != 0) {
					carinfo.flags |= (int)CarFlags.TELEPORTED;
				}

				carinfo.up = car_x.up;

				SetCarInfo(i, ref carinfo);

				// Wheels are indexed four per car in left-front, right-front, left-rear,
				// right-rear order: car 2's right-rear wheel is index 4*2+3 = 11.
				update_single_wheel(4 * i, cp.wheel_lf);
				update_single_wheel(4 * i + 1, cp.wheel_rf);
				update_single_wheel(4 * i + 2, cp.wheel_lr);
				update_single_wheel(4 * i + 3, cp.wheel_rr);
			}
		}

		private void update_single_wheel(int wheel_idx, PhysType.LWheelPacket wp)
		{
			bool ground_contact = (wp.wheel_flags & (uint)PhysType.WheelFlags.WF_GROUND_CONTACT) != 0;
			bool skidding = (wp.wheel_flags & (uint)PhysType.WheelFlags.WF_SKIDDING) != 0;

			var wheelinfo = new WheelInfo();

			// Any surface not listed maps to dirt, as do track dirt and apron; penalty grass maps
			// to grass and _TERRAIN_MIN to asphalt.
			switch (wp.surface) {
			case PhysType.SurfaceType.TERRAIN_TRACK_DIRT:
			case PhysType.SurfaceType.TERRAIN_APRON:
			default:
				wheelinfo.flags = (int)WheelFlags.TERRAIN_DIRT;
				break;
			case PhysType.SurfaceType.TERRAIN_PENALTY_GRASS:
				wheelinfo.flags = (int)WheelFlags.TERRAIN_GRASS;
				break;
			case PhysType.SurfaceType._TERRAIN_MIN:
				wheelinfo.flags = (int)WheelFlags.TERRAIN_ASPHALT;
				break;
			}

			if (ground_contact) {
				wheelinfo.flags |= (int)WheelFlags.ON_GROUND;
			}

			if (skidding) {
				wheelinfo.flags |= (int)WheelFlags.SKIDDING;
			}

			wheelinfo.contact_point = wp.contact_point.Convert();
			wheelinfo.contact_normal = wp.contact_normal.Convert();
			wheelinfo.skid_amount = wp.skid_amount;

			SetWheelInfo(wheel_idx, ref wheelinfo);
		}

		private static void set_skid_settings(SkidType type, SkidSurfaceSettings settings)
		{
			var skidsettings = convert_skid_settings(settings);

			SetSkidSettings((int)type, ref skidsettings);
		}

		private static SkidSettings convert_skid_settings(SkidSurfaceSettings settings)
		{
			var mat = settings.material;

			var skidsettings = new SkidSettings();

			skidsettings.albedo_map = get_native_texture(mat, ID_MainTex);
			skidsettings.normal_map = get_native_texture(mat, ID_BumpMap);
			skidsettings.material_map = get_native_texture(mat, ID_SpecTex);

			var scale = mat.mainTextureScale;
			var offset = mat.mainTextureOffset;
			// Tiling goes into xy and offset into zw: scale (2,1) with offset (0.5,0) gives
			// (2,1,0.5,0).
			skidsettings.texture_st = new Vector4(scale.x, scale.y, offset.x, offset.y);

			skidsettings.color = mat.GetColor(ID_Color);

			skidsettings.metal = mat.GetFloat(ID_Metal);
			skidsettings.specularity = mat.GetFloat(ID_Specularity);
			skidsettings.roughness = mat.GetFloat(ID_Roughness);
			skidsettings.occlusion = mat.GetFloat(ID_Occlusion);

			skidsettings.bump_scale = mat.GetFloat(ID_BumpScale);
			// A configured width of 0.2 becomes 0.35 once EXTRA_SKID_WIDTH is added.
			skidsettings.skid_width = settings.skidWidth + EXTRA_SKID_WIDTH;

			return skidsettings;
		}

		private static IntPtr get_native_texture(Material mat, int id)
		{
			var tex = mat.GetTexture(id);
			// A material without that texture yields IntPtr.Zero instead of a native pointer.
			return tex ? tex.GetNativeTexturePtr() : IntPtr.Zero;
		}

		private enum CarFlags {
			ACTIVE = 0x1,
			TELEPORTED = 0x2,
		}

		private struct CarInfo
		{
			public int flags;
			public Vector3 up;
		}

		/// <summary>
		/// The terrain values 1, 2 and 3 form a two-bit field in the low bits rather than
		/// independent flags; ON_GROUND and SKIDDING sit above it, so grass with ground contact
		/// while skidding is 2|4|8 = 14.
		/// </summary>
		private enum WheelFlags {
			TERRAIN_DIRT = 0x1,
			TERRAIN_GRASS = 0x2,
			TERRAIN_ASPHALT = 0x3,
			ON_GROUND = 0x4,
			SKIDDING = 0x8,
		}

		private struct WheelInfo
		{
			public int flags;
			public Vector3 contact_point;
			public Vector3 contact_normal;
			public float skid_amount;
		}

		/// <summary>
		/// DIRT, GRASS and ASPHALT are 0, 1 and 2, the skid_type values passed to SetSkidSettings;
		/// MAX is 3.
		/// </summary>
		private enum SkidType
		{
			DIRT = 0,
			GRASS = (DIRT + 1),
			ASPHALT = (GRASS + 1),
			MAX
		}

		/// <summary>
		/// This struct, CarInfo and WheelInfo are passed by ref to native code, so their sequential
		/// field order and types must match what the Render library reads.
		/// </summary>
		private struct SkidSettings
		{
			public IntPtr albedo_map;
			public IntPtr normal_map;
			public IntPtr material_map;
			public Vector4 texture_st;
			public Vector4 color;
			public float metal;
			public float specularity;
			public float roughness;
			public float occlusion;
			public float bump_scale;
			public float skid_width;
		}

		[DllImport("Render")]
		private static extern void SetCarInfo(int car_index, ref CarInfo info);

		[DllImport("Render")]
		private static extern void SetWheelInfo(int wheel_index, ref WheelInfo info);

		[DllImport("Render")]
		private static extern void SetSkidSettings(int skid_type, ref SkidSettings settings);

		[DllImport("Render")]
		private static extern void IdleSkids();

		[DllImport("Render")]
		private static extern void ClearSkids();

		[DllImport("Render")]
		private static extern void UpdateSkids(float dt);

		private DORNEMEXPhysXProvider m_px;
		private int m_car_count;

		private static readonly int ID_MainTex = Shader.PropertyToID("_MainTex");
		private static readonly int ID_BumpMap = Shader.PropertyToID("_BumpMap");
		private static readonly int ID_SpecTex = Shader.PropertyToID("_SpecTex");
		private static readonly int ID_Color = Shader.PropertyToID("_Color");
		private static readonly int ID_Metal = Shader.PropertyToID("_Metal");
		private static readonly int ID_Specularity = Shader.PropertyToID("_Specularity");
		private static readonly int ID_Roughness = Shader.PropertyToID("_Roughness");
		private static readonly int ID_Occlusion = Shader.PropertyToID("_Occlusion");
		private static readonly int ID_BumpScale = Shader.PropertyToID("_BumpScale");
	}

	/// <summary>
	/// Keeps one road, one grass and one dirt DORNEMEXSkidController per wheel, and draws them all
	/// in late update.
	/// </summary>
	private class UnitySkidMaster : ISkidMaster
	{
		void ISkidMaster.Initialize(TireSkidSettings settings)
		{
			m_px = DORNEMEXPhysXProvider.GetGlobal();
			m_skid_settings = settings;
			m_car_count = 0;
			m_skid_controllers = new List<WheelSkidControllers>();

			m_wp = new PhysType.LWheelPacket[WHEEL_CNT];

			var rc = DORNEMEXReplayController.GetGlobal();

			rc.StatusListener += notify_replay_status;
			rc.PlaybackRestartedListener += notify_replay_restarted;
			rc.ShuttleListener += notify_replay_shuttle;
			
			DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += notify_new_race_mode;
			
			TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate += draw_skids;
		}

		void ISkidMaster.AddCar(int car_idx)
		{
			// Appends four WheelSkidControllers per call, so wheel w of car c is found at
			// WHEEL_CNT*c + w only when cars are added in index order from 0.
			m_car_count++;

			for (int i = 0; i < WHEEL_CNT; i++) {
				var wsc = new WheelSkidControllers();
				wsc.road = make_skid_controller(m_skid_settings.road);
				wsc.grass = make_skid_controller(m_skid_settings.grass);
				wsc.dirt = make_skid_controller(m_skid_settings.dirt);
				m_skid_controllers.Add(wsc);
			}
		}

		void ISkidMaster.UpdateSkids()
		{
			// When skids are not allowed, every controller is told to stop skidding on each call
			// instead of being updated.
			if (m_px.AreSkidsAllowed()) {
				for (int i = 0; i < m_car_count; i++) {
					update_skid_for_single_car(i);
				}
			} else {
				stop_all();
			}
		}

		void ISkidMaster.Destroy()
		{
			var rc = DORNEMEXReplayController.GetGlobal();

			rc.StatusListener -= notify_replay_status;
			rc.PlaybackRestartedListener -= notify_replay_restarted;
			rc.ShuttleListener -= notify_replay_shuttle;

			// The game master goes down before PhysX, so it may already be gone here.
			var gm = DORNEMEXGameMaster.TryGlobal();
			if (gm != null)
				gm.RestartNewRaceModeEvent -= notify_new_race_mode;

			// Checked first so Destroy only unsubscribes from a relayer that exists.
			if (TrackSupport.DORNEMEXRaceMessageRelayer.IsInstantiated)
				TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate -= draw_skids;

			for (int i = 0; i < m_skid_controllers.Count; i++) {
				m_skid_controllers[i].road.Destroy();
				m_skid_controllers[i].grass.Destroy();
				m_skid_controllers[i].dirt.Destroy();
			}
		}

		private static DORNEMEXSkidController make_skid_controller(SkidSurfaceSettings settings)
		{
			var mat = settings.material;
			float width = settings.skidWidth + EXTRA_SKID_WIDTH;

			return new DORNEMEXSkidController(mat, width);
		}

		private static Vector3 get_skid_point(Vector3 contact, Vector3 normal)
		{
			// The skid point needs to be an inch above the contact point,
			// along the surface normal
			return contact + normal * 0.0254f;
		}

		private void update_skid_for_single_car(int car_idx)
		{
			var cp = m_px.GetCarPacket(car_idx);
			bool teleporting = (cp.status_flags & (uint)PhysType.LPSF.LPSF_TELEPORTED) != 0;

			m_wp[0] = cp.wheel_lf;
			m_wp[1] = cp.wheel_rf;
			m_wp[2] = cp.wheel_lr;
			m_wp[3] = cp.wheel_rr;

			Vector3 upVector = m_px.GetCarTransform(car_idx).up;

			for (int i = 0; i < WHEEL_CNT; i++) {
				bool gc = (m_wp[i].wheel_flags & (uint)PhysType.WheelFlags.WF_GROUND_CONTACT) != 0;

				Vector3 contact_point = m_wp[i].contact_point.Convert();
				// Without ground contact, the car's up vector replaces the contact normal for
				// lifting the skid point.
				Vector3 contact_normal = gc ? m_wp[i].contact_normal.Convert() : upVector;
				Vector3 skid_point = get_skid_point(contact_point, contact_normal);

				// Car 1, wheel 2 (left rear) maps to controller entry 4*1+2 = 6.
				int wc_idx = WHEEL_CNT * car_idx + i;
				var skd_dirt = m_skid_controllers[wc_idx].dirt;
				var skd_road = m_skid_controllers[wc_idx].road;
				var skd_grass = m_skid_controllers[wc_idx].grass;

				// All three controllers are stopped on a teleport before this frame's surface
				// updates below run with the new position.
				if (teleporting) {
					if (skd_dirt != null)
						skd_dirt.StopSkidding();
					if (skd_road != null)
						skd_road.StopSkidding();
					if (skd_grass != null)
						skd_grass.StopSkidding();
				}

				// On track dirt only the dirt controller may skid, and only with ground contact
				// and skid_amount above 0.25; road and grass are fed false.
				if (m_wp[i].surface == PhysType.SurfaceType.TERRAIN_TRACK_DIRT) {
					skd_road.UpdateSkid(false, 0.0f, skid_point, contact_normal);
					skd_grass.UpdateSkid(false, 0.0f, skid_point, contact_normal);

					bool shouldSkid = gc && m_wp[i].skid_amount > DIRT_SHOULD_SKID_AMT;
					skd_dirt.UpdateSkid(shouldSkid, m_wp[i].skid_amount, skid_point, contact_normal);
				} else {
					skd_dirt.UpdateSkid(false, 0.0f, skid_point, contact_normal);

					// Off dirt, the road controller follows the physics skidding flag whenever the
					// wheel touches the ground, on any surface including grass.
					bool hiSkd = gc && ((m_wp[i].wheel_flags & (uint)PhysType.WheelFlags.WF_SKIDDING) != 0);

					float speed = m_wp[i].speed;
					// Indices 2 and 3 are the rear wheels, filled from wheel_lr and wheel_rr
					// above.
					bool rear = i >= 2;
					// Speed must be above 75 or below -22: a speed of 50 gives no grass mark,
					// while -30 qualifies in reverse.
					bool forwardOrReverse = (speed > GRASS_MIN_FORWARD_SKID_AMT || speed < GRASS_MIN_REVERSE_SKID_AMT);
					// Grass marks appear only for rear wheels on penalty grass with ground
					// contact.
					bool lowSkd = (m_wp[i].surface == PhysType.SurfaceType.TERRAIN_PENALTY_GRASS) && gc && rear && forwardOrReverse;

					skd_road.UpdateSkid(hiSkd, m_wp[i].skid_amount, skid_point, contact_normal);
					skd_grass.UpdateSkid(lowSkd, m_wp[i].skid_amount, skid_point, contact_normal);
				}
			}
		}

		private void notify_replay_status(DORNEMEXReplayController.Mode mode)
		{
			reset_all();
		}

		private void notify_replay_restarted()
		{
			reset_all();
		}

		/// <summary>
		/// Shuttling only stops skidding, while replay mode changes, restarts and new race modes
		/// call Reset on every controller.
		/// </summary>
		private void notify_replay_shuttle(float dt)
		{
			stop_all();
		}

		private void notify_new_race_mode(PhysType.RaceMode rm)
		{
			reset_all();
		}

		private void reset_all()
		{
			for (int i = 0; i < m_skid_controllers.Count; i++) {
				m_skid_controllers[i].road.Reset();
				m_skid_controllers[i].grass.Reset();
				m_skid_controllers[i].dirt.Reset();
			}
		}

		private void stop_all()
		{
			for (int i = 0; i < m_skid_controllers.Count; i++) {
				m_skid_controllers[i].road.StopSkidding();
				m_skid_controllers[i].grass.StopSkidding();
				m_skid_controllers[i].dirt.StopSkidding();
			}
		}

		/// <summary>
		/// Runs on every late update through Initialize's subscription, drawing all controllers
		/// whether or not skids are allowed.
		/// </summary>
		private void draw_skids()
		{
			for (int i = 0; i < m_skid_controllers.Count; i++) {
				m_skid_controllers[i].road.DrawSkids();
				m_skid_controllers[i].grass.DrawSkids();
				m_skid_controllers[i].dirt.DrawSkids();
			}
		}

		private class WheelSkidControllers
		{
			public DORNEMEXSkidController road;
			public DORNEMEXSkidController grass;
			public DORNEMEXSkidController dirt;
		}

		private DORNEMEXPhysXProvider m_px;
		private TireSkidSettings m_skid_settings;
		private int m_car_count;
		private List<WheelSkidControllers> m_skid_controllers;

		// Preallocated memory to avoid GC allocations:
		private PhysType.LWheelPacket[] m_wp;

		private const int WHEEL_CNT = 4;
		private const float DIRT_SHOULD_SKID_AMT = 0.25f;
		private const float GRASS_MIN_FORWARD_SKID_AMT = 75.0f;
		private const float GRASS_MIN_REVERSE_SKID_AMT = -22.0f;
	}

	/// <summary>
	/// Added to each configured skidWidth by both implementations.
	/// </summary>
	private const float EXTRA_SKID_WIDTH = 0.15f;
}

}
