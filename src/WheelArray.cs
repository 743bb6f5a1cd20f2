/*
 * Holds the latest physics packet for each of four wheels next to their graphical wheel objects,
 * and turns those packets into surface particles and simple scores. UpdateWheelPacket stores a
 * packet per wheel; GenerateParticles, GetWheelAV, GetWheelCompression and GetCrowdPleasingFactor
 * all read those stored packets, so they see default values until each wheel has been updated. The
 * constructor builds the graphical wheels and subscribes to race-mode restarts, which set the
 * burnout flag passed to the smoke and dirt calls.
 */
using System;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using UnityEngine;

/// <summary>
/// A wrapper around LWheelPackets and IGfxWheels.
/// </summary>
class WheelArray {
	const int WHEEL_CNT = 4;
	const float THROW_DIRT_SKID_AMT = 0.2f;
	const float MIN_TIME_FOR_DUST = 0.5f;
	const float MAX_TIME_FOR_DUST = 1.25f;
	/// <summary>
	/// Dirt-clump odds: Random.Range(chance, 2) is above zero only when it returns 1, so at -400
	/// the chance is 1 in 402 per call.
	/// </summary>
	const int DIRT_STARTING_CHANCE = -400;
	/// <summary>
	/// The ramp stops once the counter reaches -25 or more; stepping by 4 from -400 it settles at
	/// -24, a 1 in 26 chance.
	/// </summary>
	const int DIRT_CHANCE_MAX = -25;
	int m_low_chance_to_throw_dirt = DIRT_STARTING_CHANCE;

	PhysType.LWheelPacket[] m_wp;
	IGfxWheel[] m_igw;
	bool m_is_burnout_mode;
	int m_player_idx;

	/// <summary>
	/// Indices 0 and 1 are the front wheels; GetCrowdPleasingFactor treats 2 and 3 as the rear
	/// pair.
	/// </summary>
	static bool wheel_is_in_front(int idx) {
		return idx < 2;
	}

	bool should_generate_extra_dust(int car_idx) {
		// A negative player index means no camera is consulted and no extra dust is made.
		if (m_player_idx < 0) {
			return false;
		} else {
			CamTypeProperties cps = DORNEMEXGameMaster.GetGlobal().GetCameraProperties(m_player_idx);
			return cps.ShouldGenerateExtraDustParticles();
		}
	}

	Vector3 get_tire_pos(int idx) {
		return m_wp[idx].f.pos.Convert();
	}

	Vector3 get_tire_contact_point(int idx){
		return m_wp[idx].contact_point.Convert();
	}
	public WheelArray(Transform parent_xform, int car_idx, ICarGraphicalObjectCreator goc) {
		m_wp = new PhysType.LWheelPacket[WHEEL_CNT];
		m_igw = new IGfxWheel[WHEEL_CNT];
		for (int i = 0; i < WHEEL_CNT; i++) {
			m_igw[i] = goc.MakeCarWheel(car_idx, i);
			m_igw[i].SetTransparent(false);
			m_igw[i].SetVis(true);
			m_igw[i].SetEnabled(true);
		}
		DORNEMEXGameMaster gm = DORNEMEXProviderManager.GetGlobal().GetGameMaster();
		gm.RestartNewRaceModeEvent += notify_new_race_mode;
		m_player_idx = gm.GetPlayerIndex(car_idx);
	}

	void notify_new_race_mode(PhysType.RaceMode rm) {
		m_is_burnout_mode = rm == PhysType.RaceMode.VRM_BURNOUT_MODE;
	}

	public void GenerateParticles(DORNEMEXTireSmokeController tsc, DORNEMEXGrassThrowerController gtc, Rigidbody car_rb, Transform car_xf, PhysType.LCarPacket cp, int car_idx) {
		const float height = 0.5f;

		Vector3 right = car_xf.right;
		Vector3 up = car_xf.up;
		Vector3 forward = car_xf.forward;

		Vector3 velocity = cp.velocity.Convert();

		if (m_low_chance_to_throw_dirt < DIRT_CHANCE_MAX) {
			// Each call without a throw raises the odds; a successful throw resets them to
			// DIRT_STARTING_CHANCE.
			m_low_chance_to_throw_dirt += 4;
		}

		// Squared speed above 1000 means roughly 31.6 units per second.
		bool moving_fast = velocity.sqrMagnitude > 1000.0f;
		bool throw_dirt = moving_fast && UnityEngine.Random.Range(m_low_chance_to_throw_dirt, 2) > 0;
		// Dirt clouds use fixed odds of 1 in 52 per call while moving fast.
		bool throw_dirt_cloud = moving_fast && UnityEngine.Random.Range(-50, 2) > 0;
		if (throw_dirt) {
			m_low_chance_to_throw_dirt = DIRT_STARTING_CHANCE;
		}

		bool extra_dust = should_generate_extra_dust(car_idx);

		for (int i = 0; i < WHEEL_CNT; i++) {
			// Wheels without the CONTACT flag produce no particles at all.
			if ((m_wp[i].wheel_flags & (int)PhysType.LWheelFlags.CONTACT) != 0) {
				float speed = m_wp[i].speed;
				float skid = m_wp[i].lat_terrain_speed;
				Vector3 tireContactPoint = get_tire_contact_point(i);
				Vector3 tireContactVelocity = car_rb.GetPointVelocity(tireContactPoint);

				if (m_wp[i].surface == PhysType.SurfaceType.TERRAIN_TRACK_DIRT) {
					gtc.ThrowDirt(
					    tireContactPoint,
					    tireContactVelocity,
					    right,
					    up,
					    forward,
					    speed,
					    skid
					);
					tsc.MakeSmallDirtCloud(tireContactPoint, up, speed, m_is_burnout_mode);
					tsc.MakeBigDirtCloud(tireContactPoint, up, forward, speed, m_is_burnout_mode);
					if (extra_dust) {
						bool rear = !wheel_is_in_front(i);
						tsc.MakePlayerDirtCloud(tireContactPoint, right, up, forward, velocity, speed, rear);
					}
				} else if (m_wp[i].surface == PhysType.SurfaceType.TERRAIN_PENALTY_GRASS) {
					// Grass effects spawn half a unit above the contact point along the car's up
					// axis.
					Vector3 tire_position = tireContactPoint + height * up;
					tsc.MakeTireGrassDirtCloud(tire_position, velocity, car_idx, i, speed, forward);

					if (wheel_is_in_front(i)) {
						if (throw_dirt) {
							gtc.ThrowFrontDirtClumps(i == 0, tireContactPoint, car_xf, velocity);
						}
						if (throw_dirt_cloud) {
							gtc.ThrowFrontDirtCloud(i == 0, tireContactPoint, car_xf, velocity);
						}
					} else {
						gtc.ThrowGrass(tireContactPoint, forward, speed, velocity);
					}

				} else if ((m_wp[i].wheel_flags & (int)PhysType.LWheelFlags.DRIVEN) != 0) {
					// The tire is slipping, make smoke
					Vector3 tire_position = tireContactPoint + height * up;
					tsc.MakeTireSmoke(tire_position, velocity, car_idx, i, m_is_burnout_mode);
				}
			}
		}
	}

	public void UpdateWheelPacket(int idx, ref PhysType.LWheelPacket wp, float alpha, float filth) {
		m_wp[idx] = wp;
		m_igw[idx].SetWheelPacket(wp, filth);
		// Any alpha other than exactly 1.0 turns the wheel transparent.
		m_igw[idx].SetTransparent(alpha != 1.0f);
	}

	public float GetWheelAV(int wheel_idx) {
		return m_wp[wheel_idx].speed;
	}

	public float GetWheelCompression(int wheel_idx, Transform car_rb_xform){
		// Projects the tire position, relative to the body's origin, onto the body's up axis.
		return Vector3.Dot(car_rb_xform.up, get_tire_pos(wheel_idx) - car_rb_xform.position);
	}

	public float GetCrowdPleasingFactor(){
		// Sums 0.5 per rear wheel that is driven and 0.5 per rear wheel on track dirt with
		// ON_GROUND, giving 0 to 2; e.g. both rears driven and only the right rear grounded on
		// dirt gives 1.5.
		float ret = 0.0f;
		// RIGHT REAR:	
		if ((m_wp[3].wheel_flags & (int)PhysType.LWheelFlags.DRIVEN) != 0) {
			ret += 0.5f;
		}
		// LEFT REAR:
		if ((m_wp[2].wheel_flags & (int)PhysType.LWheelFlags.DRIVEN) != 0) {
			ret += 0.5f;
		}

		if (m_wp[3].surface == PhysType.SurfaceType.TERRAIN_TRACK_DIRT &&
			(m_wp[3].wheel_flags & (int)PhysType.LWheelFlags.ON_GROUND) != 0) {

			ret += 0.5f;
		}

		if (m_wp[2].surface == PhysType.SurfaceType.TERRAIN_TRACK_DIRT &&
			(m_wp[2].wheel_flags & (int)PhysType.LWheelFlags.ON_GROUND) != 0) {

			ret += 0.5f;
		}

		return ret;
	}

	public void SetEnabled(bool b) {
		for (int i = 0; i < m_igw.Length; i++) {
			m_igw[i].SetEnabled(b);
		}
	}
}
