/*
 * Holds inspector-tuned values for tire particle spray and turns a wheel's angular velocity into
 * particles. GetEmitAmountForFrame maps the spin speed to a possibly fractional amount, which
 * EmitIntoSystem then emits with velocities built from the tire's motion and the car's axes.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{

[Serializable]
public class TireParticleSettings
{
	public float GetEmitAmountForFrame(float av)
	{
		// The sign of av is dropped, so spinning backward sprays as much as spinning forward.
		float abs_av = Mathf.Abs(av);

		if (abs_av < angular_velocity_threshold)
			return 0.0f;

		float factor = Mathf.InverseLerp(angular_velocity_threshold, max_angular_velocity, abs_av);
		// With threshold 10, maximum 50, min_particles 0, max_particles 4 and av of -30, the
		// factor is 0.5 and the amount is 2.
		return Mathf.Lerp(min_particles, max_particles, Mathf.Clamp01(factor));
	}

	public void EmitIntoSystem(ParticleSystem particle_system, Vector3 tire_p, Vector3 tire_v, Vector3 car_x, Vector3 car_y, Vector3 car_z, float av, float lat, float amount)
	{
		var particle_emission_velocity = tire_v * tire_velocity_factor;
		particle_emission_velocity += car_x * (lat * lateral_velocity_factor);
		// The longitudinal push runs against the wheel's spin along car_z, while the vertical push
		// uses only its size.
		particle_emission_velocity += car_z * (-av * longitudinal_velocity_factor);
		particle_emission_velocity += car_y * (Mathf.Abs(av) * vertical_velocity_factor);

		float ping_vel_mag = particle_emission_velocity.magnitude;

		float count = Mathf.Floor(amount);
		// The fraction becomes one extra particle by chance: an amount of 2.3 always emits two,
		// plus a third 30 percent of the time.
		float frac = amount - count;

		int emit_count = (int)count + (UnityEngine.Random.Range(0.0f, 1.0f) < frac ? 1 : 0);

		for (int i = 0; i < emit_count; i++) {
			var vd = car_y * UnityEngine.Random.Range(min_vertical_displacement, max_vertical_displacement);
			vd += UnityEngine.Random.insideUnitSphere * random_displacement;

			var fvv = car_y * UnityEngine.Random.Range(min_vertical_velocity, max_vertical_velocity);
			// The random spread scales with the base velocity's magnitude, so
			// random_velocity_percent acts as a fraction of it.
			fvv += UnityEngine.Random.insideUnitSphere * (random_velocity_percent * ping_vel_mag);

			var emit_params = new ParticleSystem.EmitParams();
			emit_params.position = tire_p + vd;
			emit_params.velocity = particle_emission_velocity + fvv;
			emit_params.startColor = Color.white;

			particle_system.Emit(emit_params, 1);
		}
	}

	public float angular_velocity_threshold;
	public float max_angular_velocity;
	public float min_particles;
	public float max_particles = 1.0f;
	public float min_vertical_displacement;
	public float max_vertical_displacement;
	public float random_displacement;
	public float lateral_velocity_factor;
	public float longitudinal_velocity_factor;
	public float tire_velocity_factor = 1.0f;
	public float vertical_velocity_factor;
	public float min_vertical_velocity;
	public float max_vertical_velocity;
	public float random_velocity_percent;
}

}
