/*
 * Places a pitbox graphic at the pit stall of each car that is not the pace car, puts that car's
 * driver texture on the stall's pit wall banner, and builds an anchor object for pit animations
 * for each player car. Init must supply the graphics creator and stall provider before Start runs.
 * Start walks the car list, raycasts down beside each banner to find the ground, and passes the
 * resulting matrix to a shared drawer; the drawer draws in every LateUpdate and is cleared on
 * destroy. Start also subscribes do_update to the race relayer, which can start a
 * PitAnimController when a player enters their stall; IsPlayingTasksAnimation reports on that
 * controller.
 */
using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.Pitboxes;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using static DORNEMEXPitStalls;
using Overlay;
using PitAnim;
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXPitboxController : MonoSingleton<DORNEMEXPitboxController>
{
	private const string WALL_MAT_NAME = "PIT_WALL_BANNER_PRIMARY";
	/// <summary>
	/// The pitbox is pushed 3.25 to 3.5 units along the wall's right axis, because the random noise
	/// is subtracted from this negative value and the sum is then negated.
	/// </summary>
	private const float OFFSET_FROM_WALL = -3.25f; // feet
	private const float MAX_ROTATIONAL_NOISE = 2f; // degrees
	private const float MAX_OFFSET_NOISE = 0.25f; // feet
	private readonly DORNEMEXPitboxDrawer m_drawer = new DORNEMEXPitboxDrawer();
	private GameObject[] m_anim_attach;
	private Vector3[] m_pit_stalls;
	private PitAnimController[] m_anim_controllers;
	private DORNEMEX.Pitboxes.IPitboxGraphicalObjectCreator m_goc;
	private DORNEMEXPitStallProvider m_psp;

	private static bool pit_anims_are_enabled()
	{
		return false;
	}

	public void Init( IPitboxGraphicalObjectCreator goc, DORNEMEXPitStallProvider psp )
	{
		m_goc = goc;
		m_psp = psp;
	}

	/// <summary>
	/// Takes a player slot and answers false when no anchor exists for it or no controller is
	/// running in it. m_anim_controllers is allocated only at the end of Start.
	/// </summary>
	public static bool IsPlayingTasksAnimation(int player_idx)
	{
		if (player_idx >= Instance.m_anim_controllers.Length)
		{
			return false;
		}

		var controller = Instance.m_anim_controllers[player_idx];
		if (controller == null)
		{
			return false;
		}

		return controller.IsPlayingTasksAnimation();
	}

	private void Start()
	{
		// Outside the game project run mode nothing is set up and the event is not subscribed, so
		// the animation arrays stay null.
		if ( !AppManager.AppRunModeIsGameProject() )
			return;
		DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += do_update;
		var cl = CarList.GetGlobal();

		var pit_stall_list = m_psp.GetSortedPitStallList();

		List<GameObject> anim_attach = new List<GameObject>();
		List<Vector3> stalls = new List<Vector3>();

		m_drawer.SetPitboxGraphicalObjectCreator( m_goc );
		for (int i = 0; i < cl.Count(); ++i)
		{
			// The pace car gets no pitbox, no banner texture and no animation anchor.
			if ( cl[i].car_type == PhysType.CarType.PACE_CAR )
				continue;

			// The car index is mapped to a stall number, which indexes the sorted stall list.
			int stall = m_psp.GetStallForCar(i);
			var pitstall = pit_stall_list[stall];

			var pitwall = pitstall.pitwall_banner;
			if (pitwall == null)
			{
				// Ends the whole loop, so no car after this one gets a pitbox, and the animation
				// arrays only cover player cars found before it.
				break;
			}

			// The ray starts half a unit along the banner's negative right axis and one unit above
			// the banner, and it reaches 20 units down.
			Vector3 origin_point = pitwall.transform.position;
			origin_point = origin_point + pitwall.transform.right * -0.5f;
			origin_point.y += 1;
			Ray transparency_ray = new Ray(origin_point, Vector3.down);
			RaycastHit hit;
			Physics.Raycast(transparency_ray, out hit, 20);
		
			float trans_y = hit.point.y;
			Vector3 trans_point = hit.point;

			trans_point = trans_point + pitwall.transform.right * -1 * (OFFSET_FROM_WALL - UnityEngine.Random.Range(0f, MAX_OFFSET_NOISE));
			// Only the wall's yaw is kept. The box then turns a further -90 degrees, plus up to 2
			// degrees of random jitter either way, so boxes along the pit lane do not line up
			// exactly.
			Vector3 euler = pitwall.transform.rotation.eulerAngles;
			euler.x = 0;
			euler.z = 0;
			float randomAngle = -90 + UnityEngine.Random.Range(-MAX_ROTATIONAL_NOISE, MAX_ROTATIONAL_NOISE);
			euler += new Vector3(0, randomAngle, 0);
			Quaternion rot = Quaternion.identity;
			rot.eulerAngles = euler;
			// Tilts the box to the ground normal that was hit, then applies the yawed rotation in
			// that tilted frame.
			var ori = up_vector_to_matrix(hit.normal, trans_point, rot);

			m_drawer.AddPitbox( m_goc.GetPitboxGraphics(i), ori );
			set_pitwall_texture(pitwall, i);

			if (DORNEMEXGameMaster.GetGlobal().IsPlayerCar(i))
			{
				bool mirror_pits = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.mirrorPitBoxes;


				// The anchor is parented to the banner so it follows the wall. With mirrored pit
				// boxes it keeps the banner's facing; otherwise it turns 180 degrees, and then it
				// tilts to the ground normal.
				var attach = new GameObject();
				attach.name = "PITANIM_ATTACH";
				attach.transform.SetParent( pitwall.transform );
				attach.transform.localPosition = Vector3.zero;
				attach.transform.localRotation = Quaternion.identity;
				attach.transform.Rotate( new Vector3( 0, mirror_pits ? 0 : -180, 0 ) );
				attach.transform.rotation = attach.transform.rotation * Quaternion.FromToRotation( attach.transform.up, hit.normal );

				//reposition attach on y axis to align cars
				const float CAR_PIT_OFFSET = 3.621f;
				Vector3 attachPos = attach.transform.position;
				// The anchor is dropped to the ground height that was hit, then moved 3.621 units
				// along its own right axis, or against it when pit boxes are mirrored.
				attachPos.y = trans_y;

				attachPos += (mirror_pits ? -1 : 1) * attach.transform.right * CAR_PIT_OFFSET;
				attach.transform.position = attachPos;
		
				anim_attach.Add(attach);
				// Anchors and stall positions are appended in car order for player cars only, so a
				// slot here is what do_update later treats as a player index.
				stalls.Add(pitstall.position);
			}

		}
		m_anim_attach = anim_attach.ToArray();
		m_pit_stalls = stalls.ToArray();
		m_anim_controllers = new PitAnimController[m_anim_attach.Length];
	}

	/// <summary>
	/// The drawer is drawn every frame in LateUpdate, after the pitboxes have been added in Start.
	/// </summary>
	private void LateUpdate()
	{
		m_drawer.Draw();
	}

	protected override void OnDestroy()
	{
		m_drawer.Clear();

		// Running controllers are terminated before the singleton's base teardown. A null array
		// means Start never reached its end.
		if (m_anim_controllers != null)
		{
			for (int i = 0; i < m_anim_controllers.Length; ++i)
			{
				if (m_anim_controllers[i] != null)
				{
					m_anim_controllers[i].Terminate();
					m_anim_controllers[i] = null;
				}
			}
		}

		base.OnDestroy();
	}

	static bool is_apparently_time_to_start_pit_animation(OverlayFactory.PittingState ps)
	{
		return ps == OverlayFactory.PittingState.EnteringPitStall;
	}
	
	/// <summary>
	/// Runs on the relayer's update event. For each player slot it frees a controller once it has
	/// finished. When a slot is empty, the player's car is entering its pit stall and that player's
	/// default viewport is focused on the car, it starts a new controller on the slot's anchor and
	/// stall.
	/// </summary>
	private void do_update()
	{
		if ( pit_anims_are_enabled() )
		{
			var gm = DORNEMEXGameMaster.GetGlobal();
			for (int i = 0; i < m_anim_attach.Length; ++i)
			{
				if (m_anim_controllers[i] != null)
				{
					if( m_anim_controllers[i].IsFinished() )
					{
						m_anim_controllers[i] = null;
					}
				}
				if (m_anim_controllers[i] == null)
				{
					int car = gm.GetPlayerCar(i);
					PhysType.LCarStats stats = new PhysType.LCarStats();
					PhysDLL.LMPhysicsGetCarStats(stats, car);
					if (is_apparently_time_to_start_pit_animation(OverlayFactory.GetPittingState(PhysDLL.GetRaceMode(), stats, car)))
					{
						int viewport = OverlayHelper.GetDefaultViewportForPlayer(i);
						if (gm.GetFocusCar(viewport) == car)
						{
							var controller = new PitAnimController();
							controller.Init(i, m_anim_attach[i], m_pit_stalls[i]);
							m_anim_controllers[i] = controller;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a basis with up as the Y column. Worked case: up (0,1,0) gives forward right×up =
	/// (0,0,1) and right up×forward = (1,0,0), so flat ground yields an identity basis at pos. The
	/// result is post-multiplied by rot, so the rotation is applied inside the tilted frame.
	/// </summary>
	private static Matrix4x4 up_vector_to_matrix(Vector3 up, Vector3 pos, Quaternion rot)
	{
		up = up.normalized;
		var forward = Vector3.Cross(Vector3.right, up).normalized;
		var right = Vector3.Cross(up, forward).normalized;
		Matrix4x4 matrix = new Matrix4x4();
		matrix.SetColumn(0, right);
		matrix.SetColumn(1, up);
		matrix.SetColumn(2, forward);
		matrix.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1));
		Matrix4x4 r = Matrix4x4.TRS(Vector3.zero, rot, Vector3.one);
		return matrix * r;
	}

	private void set_pitwall_texture(GameObject wall, int car_idx)
	{
		if (wall == null)
		{
			return;
		}

		// Each call adds a new TextureSwapper to the wall and sets the car's driver texture on the
		// material slot named by WALL_MAT_NAME.
		var swapper = wall.AddComponent<TextureSwapper>();
		swapper.SetTexture( WALL_MAT_NAME, m_goc.GetDriverTexture( car_idx ) );
	}
}
