/*
 * Seeds an IOptionsProvider with player and controller options taken from DORNEMEX.GameState
 * settings and the attached input devices. AddInitialOptions loops over every player slot and then
 * every controller slot. For each slot it maps to a settings index, reads that index's per-player
 * settings and calls the provider's Get methods with computed defaults. The three private
 * predicates chain together: the clutch requires free shift, and free shift requires a wheel. The
 * Get calls only offer a value; with COptionsProvider, a key that is already present keeps its
 * earlier value.
 */
using NHostData;



public static class D2DOptionsBridge
{
    // Options Provider populated with values out of DORNEMEX.GameState
    // Mainly assists NetworkSimulatorVerifier

    static bool should_use_wheel_settings(int player_idx)
    {
        // Asks the input system whether the controls bound to this index include a wheel. It is
        // called with the mapped settings index, not the loop slot, and the query runs again on
        // every call.
        return DORNEMEX.InputSys.Global().GetPlayerControls(player_idx).HasWheel();
    }

    static bool should_use_free_shift(int player_idx, DORNEMEX.GameState.Settings.PerPlayerSettings sd)
    {
        // Free shifting needs all three conditions: a wheel, the wheel shift type set to SHIFTER,
        // and a manual transmission. A pad, a non-shifter wheel setup or an automatic transmission
        // each yield false.
        return
            should_use_wheel_settings(player_idx)
            &&
            sd.wheelShiftType == DORNEMEX.GameState.Settings.ShiftType.SHIFTER
            &&
            !sd.automaticTransmission
        ;
    }

    static bool should_use_clutch(int player_idx, DORNEMEX.GameState.Settings.PerPlayerSettings sd)
    {
        // True only when free shift holds and the wheel clutch setting is on; AddInitialOptions
        // inverts this result to seed auto_clutch.
        return
            should_use_free_shift(player_idx, sd)
            &&
            sd.wheelClutchOn
        ;
    }

    /// <summary>
    /// Reads settings through GSProxy.playerState, so player state must exist before this runs. It
    /// calls the provider once per key per slot and ignores the values returned.
    /// </summary>
    public static void AddInitialOptions(IOptionsProvider p)
    {
        // Map bool options from DORNEMEX.GameState onto IOptionsProvider

        const bool default_arc_stability_setting            = true;
        const bool default_arcade_braking                   = false;
        const bool default_hardcore                         = false;

        // Settings data shared by every slot. The collision recovery aid is read from here rather
        // than from per-player data, so all slots get the same collision flags.
        DORNEMEX.GameState.PlayerState                       ps      = DORNEMEX.GameState.GSProxy.playerState;
        DORNEMEX.GameState.Settings.Data                     sd      = ps.GetSettingsData ();

        for (int i = 0; i < (int)DORNEMEX.InputSys.MAX_PLAYERS; ++i)
        {
            // SplitScreen: 2 controllers, 1 player
            // Multiplayer: 1 controller, 1 player

            int                                             ps_idx      = (i < 2) ? i : 0;

            // Slots 0 and 1 use their own settings, and every later slot falls back to settings
            // index 0. For example, slot 2 and slot 3 both read player 0's settings and wheel
            // state.
            DORNEMEX.GameState.Settings.PerPlayerSettings        ppsd        = ps.GetPerPlayerSettingsData (ps_idx);

            p.GetPlayerBool(i, @"arc_stability_help", default_arc_stability_setting);
            p.GetPlayerBool(i, @"arcade_braking_help", default_arcade_braking);
            // auto_clutch is the negation of should_use_clutch. A pad user, or a wheel user with
            // automatic transmission, gets true; a manual shifter wheel with the clutch on gets
            // false.
            p.GetPlayerBool(i, @"auto_clutch", !should_use_clutch(ps_idx, ppsd));
            p.GetPlayerBool(i, @"auto_shifting", ppsd.automaticTransmission);
            p.GetPlayerBool(i, @"hardcore_mode", default_hardcore);
            // The ABS enum folds into two flags: AB_OFF gives false and false, AB_HIGH gives true
            // and true, and any other value gives abs_enable true with abs_high false.
            p.GetPlayerBool(i, @"abs_enable", ppsd.absBraking != PhysType.ABSBraking.AB_OFF);
            p.GetPlayerBool(i, @"abs_high", ppsd.absBraking == PhysType.ABSBraking.AB_HIGH);
            // At most one of these two flags is true; a recovery aid value other than PCRA_NORMAL
            // or PCRA_MORE leaves both false.
            p.GetPlayerBool(i, @"collision_yc_normal", sd.playerCollisionRecoveryAid == PhysType.PlayerCollisionRecoveryAid.PCRA_NORMAL);
            p.GetPlayerBool(i, @"collision_yc_more", sd.playerCollisionRecoveryAid == PhysType.PlayerCollisionRecoveryAid.PCRA_MORE);
        }

        // Map controller options (bool and float) from DORNEMEX.GameState onto IOptionsProvider

        const float default_ff_jolt = 1.0f;
        const float default_brake_dead_spot = 0.0f;
        const float default_brake_overshoot = 0.0f;
        const float default_throttle_dead_spot = 0.0f;
        const float default_throttle_overshoot = 0.0f;
        const float default_steer_dead_spot = 0.0f;
        const float default_steer_overshoot = 0.0f;
        const float default_steer_smoothing_f = 0.0f;
        const float default_low_speed_steering = 1.0f;
        const float default_nonlinear_steering_no_wheel    = 0.0f;
        const float default_nonlinear_steering_with_wheel  = 0.0f;
        const float default_helpout_interval_t = 3.0f;
        const float default_helpout_max_speed = 222.22223f;
        const float default_speed_sens_steering = 0.5f;
        const float default_speed_sens_steering_min_speed = 22.222223f;
        const float default_speed_sens_steering_max_speed = 66.666664f;
        const float default_ss_nonlinear_a = 0.7f;
        const float default_ss_speed_a = 35.0f;
        const float default_ss_nonlinear_b = 1.0f;
        const float default_ss_speed_b = 200.0f;
        //
        const float default_throttle_inc_min_time_no_wheel = 0.30f;
        const float default_throttle_inc_min_time_with_wheel = 0.0f;
        //
        const float default_throttle_inc_max_time_no_wheel = 0.60f;
        const float default_throttle_inc_max_time_with_wheel = 0.0f;
        //
        const float default_throttle_dec_min_time_no_wheel = 0.075f;
        const float default_throttle_dec_min_time_with_wheel = 0.0f;
        //
        const float default_throttle_dec_max_time_no_wheel = 0.150f;
        const float default_throttle_dec_max_time_with_wheel = 0.0f;
        //
        const float default_brake_inc_min_time_no_wheel = 0.3f;
        const float default_brake_inc_min_time_with_wheel = 0.0f;
        //
        const float default_brake_inc_max_time_no_wheel = 0.4f;
        const float default_brake_inc_max_time_with_wheel = 0.0f;
        //
        const float default_brake_dec_min_time_no_wheel = 0.3f;
        const float default_brake_dec_min_time_with_wheel = 0.0f;
        //
        const float default_brake_dec_max_time_no_wheel = 0.4f;
        const float default_brake_dec_max_time_with_wheel = 0.0f;

        // Loops over the input system's controller count, which is separate from the player count
        // used above, and applies the same slot-to-settings mapping.
        for (int i = 0; i < (int)DORNEMEX.InputSys.MAX_CONTROLLERS; ++i)
        {
            // SplitScreen: 2 controllers, 1 player
            // Multiplayer: 1 controller, 1 player

            int                                             ps_idx      = (i < 2) ? i : 0;

            DORNEMEX.GameState.Settings.PerPlayerSettings        ppsd        = ps.GetPerPlayerSettingsData (ps_idx);

            p.GetControllerReal (i, @"ff_jolt", default_ff_jolt);
            // Uses the same predicate that feeds auto_clutch, so a wheel shifter with manual
            // transmission seeds true here.
            p.GetControllerBool(i, @"free_shift", should_use_free_shift(ps_idx, ppsd));
            p.GetControllerReal(i, @"brake_dead_spot", default_brake_dead_spot);
            p.GetControllerReal(i, @"brake_overshoot", default_brake_overshoot);
            p.GetControllerReal(i, @"throttle_dead_spot", default_throttle_dead_spot);
            p.GetControllerReal(i, @"throttle_overshoot", default_throttle_overshoot);
            p.GetControllerReal(i, @"steer_dead_spot", default_steer_dead_spot);
            p.GetControllerReal(i, @"steer_overshoot", default_steer_overshoot);
            p.GetControllerReal(i, @"steer_smoothing_f", default_steer_smoothing_f);
            p.GetControllerReal(i, @"low_speed_steering", default_low_speed_steering);
            // Picks the wheel or no-wheel constant based on the mapped index's device; both
            // constants are 0.0f, so the seeded value is 0 either way.
            p.GetControllerReal(i, @"nonlinear_steering", should_use_wheel_settings(ps_idx) ? default_nonlinear_steering_with_wheel : default_nonlinear_steering_no_wheel);
            p.GetControllerReal(i, @"helpout_interval_t", default_helpout_interval_t);
            p.GetControllerReal(i, @"helpout_max_speed", default_helpout_max_speed);
            p.GetControllerReal (i, @"speed_sens_steering", default_speed_sens_steering);
            p.GetControllerReal (i, @"speed_sens_steering_min_speed", default_speed_sens_steering_min_speed);
            p.GetControllerReal (i, @"speed_sens_steering_max_speed", default_speed_sens_steering_max_speed);
            p.GetControllerReal (i, @"ss_nonlinear_a", default_ss_nonlinear_a);
            p.GetControllerReal (i, @"ss_speed_a", default_ss_speed_a);
            p.GetControllerReal (i, @"ss_nonlinear_b", default_ss_nonlinear_b);
            p.GetControllerReal (i, @"ss_speed_b", default_ss_speed_b);

            // Throttle Inc/Dec
            float default_throttle_inc_min_time = (should_use_wheel_settings(ps_idx)) ? default_throttle_inc_min_time_with_wheel : default_throttle_inc_min_time_no_wheel;
            float default_throttle_inc_max_time = (should_use_wheel_settings(ps_idx)) ? default_throttle_inc_max_time_with_wheel : default_throttle_inc_max_time_no_wheel;
            float default_throttle_dec_min_time = (should_use_wheel_settings(ps_idx)) ? default_throttle_dec_min_time_with_wheel : default_throttle_dec_min_time_no_wheel;
            float default_throttle_dec_max_time = (should_use_wheel_settings(ps_idx)) ? default_throttle_dec_max_time_with_wheel : default_throttle_dec_max_time_no_wheel;
            // The rate factors come straight from per-player settings rather than from constants.
            // The timing defaults above depend on the wheel: with a wheel all four are 0.0f, and
            // without one throttle increase spans 0.30 to 0.60 and decrease spans 0.075 to 0.150.
            p.GetControllerReal(i, @"throttle_rate_f", ppsd.throttleRate);
            p.GetControllerReal(i, @"brake_rate_f", ppsd.brakeRate);
            p.GetControllerReal(i, @"throttle_inc_max_time", default_throttle_inc_max_time);
            p.GetControllerReal(i, @"throttle_inc_min_time", default_throttle_inc_min_time);
            // The speed breakpoints are literal values and are the same for wheel and pad: 20 and
            // 150 for both increase and decrease.
            p.GetControllerReal(i, @"throttle_inc_speed_0", 20.0f);
            p.GetControllerReal(i, @"throttle_inc_speed_1", 150.0f);
            p.GetControllerReal(i, @"throttle_dec_max_time", default_throttle_dec_max_time);
            p.GetControllerReal(i, @"throttle_dec_min_time", default_throttle_dec_min_time);
            p.GetControllerReal(i, @"throttle_dec_speed_0", 20.0f);
            p.GetControllerReal(i, @"throttle_dec_speed_1", 150.0f);

            // Brake Inc/Dec
            float default_brake_inc_min_time = (should_use_wheel_settings(ps_idx)) ? default_brake_inc_min_time_with_wheel : default_brake_inc_min_time_no_wheel;
            // Brake times follow the same pattern: 0.0f with a wheel, and without one both
            // increase and decrease use 0.3 for the min and 0.4 for the max.
            float default_brake_inc_max_time = (should_use_wheel_settings(ps_idx)) ? default_brake_inc_max_time_with_wheel : default_brake_inc_max_time_no_wheel;
            float default_brake_dec_min_time = (should_use_wheel_settings(ps_idx)) ? default_brake_dec_min_time_with_wheel : default_brake_dec_min_time_no_wheel;
            float default_brake_dec_max_time = (should_use_wheel_settings(ps_idx)) ? default_brake_dec_max_time_with_wheel : default_brake_dec_max_time_no_wheel;
            p.GetControllerReal(i, @"brake_inc_max_time", default_brake_inc_max_time);
            p.GetControllerReal(i, @"brake_inc_min_time", default_brake_inc_min_time);
            // Brake speed breakpoints are 0 and 40 in both directions, whatever the device.
            p.GetControllerReal(i, @"brake_inc_speed_0", 0.0f);
            p.GetControllerReal(i, @"brake_inc_speed_1", 40.0f);
            p.GetControllerReal(i, @"brake_dec_max_time", default_brake_dec_max_time);
            p.GetControllerReal(i, @"brake_dec_min_time", default_brake_dec_min_time);
            p.GetControllerReal(i, @"brake_dec_speed_0", 0.0f);
            p.GetControllerReal(i, @"brake_dec_speed_1", 40.0f);
        }
    }
}
