/*
 * Drives the garage car's yaw and the garage camera's rotation, position and zoom, all through the
 * shared garage scene script, and must have Update called once per frame to advance anything. The
 * Set* methods either apply a value at once or record a start value and target, and Update eases
 * toward the target with SmoothStep over TIME_OF_FAST_ROT seconds. Otherwise the car can spin on
 * its own: after a short delay it speeds up to a fixed rate. User rotate and zoom input is refused
 * while any car or camera move is running. Accepted input pauses the spin and eases the camera
 * back to its zero pose.
 */
using UnityEngine;
using DORNEMEX.UI;

public class UICar_ObjectAndCameraMovement {
    const float CONSTANT_ROT_SPEED = 8f;
    const float TIME_OF_FAST_ROT = .375f;
    const float DELAY_WHEN_STARTING_SPIN = .25f;
    const float DELAY_AFTER_USER_ROTATION = 2f; // Let the user rotate and then wait before going back

    /// <summary>
    /// Current spin rate in degrees per second; Update raises it by 10 per second up to
    /// CONSTANT_ROT_SPEED, so a full ramp from 0 takes 0.8 seconds.
    /// </summary>
    float m_car_constant_speed;
    /// <summary>
    /// Seconds left before the spin starts moving; while above zero, Update keeps the speed at 0.
    /// </summary>
    float m_car_rotate_delay;
    bool m_car_constant_rotation;

    /// <summary>
    /// Only Update reads this, and only while the constant spin is off, because the two car motions
    /// are handled as exclusive branches.
    /// </summary>
    bool m_car_rotating_to_angle;
    float m_car_started_y_rot;
    float m_car_desired_y_rot;
    float m_car_desired_rot_t;
    
    bool m_camera_rotating_to_angle;
    Vector3 m_camera_started_rot = Vector3.zero;
    Vector3 m_camera_desired_rot = Vector3.zero;
    float m_camera_desired_rot_t;
    
    bool m_camera_translating_to_pos;
    Vector3 m_camera_started_pos = Vector3.zero;
    Vector3 m_camera_desired_pos = Vector3.zero;
    float m_camera_desired_pos_t;
    
    /// <summary>
    /// True while RemoveUsersCustomZoom's reset is running; m_remove_camera_zoom_t counts down from
    /// TIME_OF_FAST_ROT to 0.
    /// </summary>
    bool m_remove_camera_zoom;
    float m_remove_camera_zoom_t;
    float m_remove_camera_zoom_was;

    float m_zoom_min = -1.75f;
    float m_zoom_max = 1.75f;
    float m_camera_zoom_amt;
    float m_zoom_center;
    Vector3 m_zoom_offset = Vector3.zero;

    /// <summary>
    /// The C# % operator keeps the sign of x, so -30 % 360 is -30; adding m turns it into 330,
    /// which keeps the result in [0, m).
    /// </summary>
    static float mod_with_negative(float x, float m) {
        float r = x % m;
        if (r < 0f)
            return r + m;
        return r;
    }

    /// <summary>
    /// Shifts first by 360 toward second when the two differ by more than 180. Example: 350 and 10 give -10,
    /// so a lerp covers 20 degrees instead of 340.
    /// </summary>
    static float closest_float_rot(float first, float second) {
        if (first - second > 180)
            return first - 360f;
        else if (second - first > 180)
            return first + 360f;
        else
            return first;
    }

    /// <summary>
    /// Wraps each Euler component into [0, 360) with mod_with_negative, for example (-90, 370, 0)
    /// becomes (270, 10, 0).
    /// </summary>
    static Vector3 positive_vector(Vector3 v) {
        return new Vector3(
            mod_with_negative(v.x, 360f),
            mod_with_negative(v.y, 360f),
            mod_with_negative(v.z, 360f)
        );
    }

    /// <summary>
    /// Shifts each axis of start on its own so that a per-component Lerp toward end takes the short
    /// way round.
    /// </summary>
    static Vector3 closest_rotation(Vector3 start, Vector3 end) {
        return new Vector3() {
            x = closest_float_rot(start.x, end.x),
            y = closest_float_rot(start.y, end.y),
            z = closest_float_rot(start.z, end.z)
        };
    }

    /// <summary>
    /// Only the three timed moves block input; the constant spin and the zoom reset do not.
    /// </summary>
    bool allow_user_rotate() {
        if (m_car_rotating_to_angle || m_camera_rotating_to_angle || m_camera_translating_to_pos)
            return false;

        return true;
    }

    public void SetZoomMinMax(float min, float max) {
        m_zoom_min = min;
        m_zoom_max = max;
        // Zoom restarts at the midpoint, so -1.75 and 1.75 give 0, and this midpoint is also the
        // value RemoveUsersCustomZoom eases back to.
        m_camera_zoom_amt = m_zoom_center = (m_zoom_max + m_zoom_min) * .5f;
    }

    public void SetZoomOffset(Vector3 zoom_offset) {
        m_zoom_offset = zoom_offset;
    }

    public void SetPaintKitSeriesSpecificXRot(float x_rot) { // This is to more naturally align the car depending on the body type.
        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();
        Vector3 temp = GarageUIScript.GetWorldRelativeRotation();
        temp.x = x_rot;
        GarageUIScript.SetWorldRelativeRotation(temp);
    }

    public void SetCameraOffset(Vector3 series_specific_offset) {
        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();
        GarageUIScript.SetSeriesSpecificCameraOffset(series_specific_offset);
    }

    /// <summary>
    /// Any call stops the constant spin. A non-immediate call makes Update ease the yaw over
    /// TIME_OF_FAST_ROT.
    /// </summary>
    public void SetCarRotation(float rot_y, bool immediate) {
        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();
        m_car_constant_rotation = false;

        if (immediate) {
            Vector3 new_rot = GarageUIScript.GetWorldRelativeRotation();
            new_rot.y = rot_y;
            GarageUIScript.SetWorldRelativeRotation(new_rot);
            m_car_rotating_to_angle = false;
            return;
        }

        // Both angles are first wrapped into [0, 360). The start is then moved by 360 when that
        // makes the path shorter. Start 350 and target 10 turns the start into -10, a 20 degree
        // turn. Start 10 and target 350 turns it into 370.
        m_car_started_y_rot = mod_with_negative(GarageUIScript.GetWorldRelativeRotation().y, 360f);
        m_car_desired_y_rot = mod_with_negative(rot_y, 360.0f);
        if (m_car_started_y_rot + 360f - m_car_desired_y_rot < m_car_desired_y_rot - m_car_started_y_rot)
            m_car_started_y_rot += 360f;
        else if (m_car_desired_y_rot + 360f - m_car_started_y_rot < m_car_started_y_rot - m_car_desired_y_rot)
            m_car_started_y_rot -= 360f;
        m_car_desired_rot_t = 0f;
        m_car_rotating_to_angle = true;
    }

    public void SetCameraRotation(Vector3 rot, bool immediate) {
        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();

        if (immediate) {
            GarageUIScript.SetCameraLocalRotation(rot);
            m_camera_rotating_to_angle = false;
            return;
        }

        // Only the start is adjusted per axis; the target is kept as given, and Update finally
        // snaps to it exactly.
        m_camera_started_rot = closest_rotation(GarageUIScript.GetCameraLocalRotation(), rot);
        m_camera_desired_rot = rot;
        m_camera_desired_rot_t = 0.0f;
        m_camera_rotating_to_angle = true;

    }

    /// <summary>
    /// Returns true while a zoom reset is still easing; UserZoom ignores input during that time.
    /// </summary>
    public bool GetUsersCustomZoom() {
        return m_remove_camera_zoom;
    }

    public void RemoveUsersCustomZoom() {
        m_remove_camera_zoom = true;
        // The timer counts down rather than up, so Update's SmoothStep runs from the saved zoom
        // back to the center.
        m_remove_camera_zoom_t = TIME_OF_FAST_ROT;
        m_remove_camera_zoom_was = m_camera_zoom_amt;
    }

    public void SetCameraPosition(Vector3 pos, bool immediate) {
        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();
        
        if (immediate) {
            GarageUIScript.SetCameraLocalPosition(pos);
            m_camera_translating_to_pos = false;
            return;
        }

        m_camera_started_pos = GarageUIScript.GetCameraLocalPosition();
        m_camera_desired_pos = pos;
        m_camera_desired_pos_t = 0f;
        m_camera_translating_to_pos = true;
    }

    /// <summary>
    /// Does nothing while the car is already spinning. Otherwise it starts the spin and eases the
    /// camera to zero rotation and zero local position.
    /// </summary>
    void undo_camera_custom_pos() {
        if (m_car_constant_rotation)
            return;

        StartRotatingImmediateAnim();
        SetCameraRotation(Vector3.zero, false);
        SetCameraPosition(Vector3.zero, false);
    }

    public void UserRotate(float rotate_amt) {
        if (!allow_user_rotate())
            return;

        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();

        // A spin already running is paused by zeroing its speed and setting a two second delay;
        // Update then ramps it back up from 0.
        if (m_car_constant_rotation) {
            m_car_constant_speed = 0;
            m_car_rotate_delay = 2f;
        }

        Vector3 new_rot = GarageUIScript.GetWorldRelativeRotation();
        new_rot.y += rotate_amt;
        // Only one wrap is applied, so a 355 degree yaw plus 10 gives 5. A value of exactly 360 is
        // left as is.
        if (new_rot.y > 360f)
            new_rot.y -= 360f;
        if (new_rot.y < 0f)
            new_rot.y += 360f;
        GarageUIScript.SetWorldRelativeRotation(new_rot);

        undo_camera_custom_pos();
    }

    public void UserZoom(float zoom_amt) {
        if (!allow_user_rotate())
            return;

        // Input is dropped while a zoom reset is running, so the reset cannot be undone halfway
        // through.
        if (m_remove_camera_zoom)
            return;

        if (m_car_constant_rotation) {
            m_car_constant_speed = 0;
            m_car_rotate_delay = 2f;
        }

        m_camera_zoom_amt += zoom_amt;
        // The result stays within [m_zoom_min, m_zoom_max].
        if (m_camera_zoom_amt < m_zoom_min)
            m_camera_zoom_amt = m_zoom_min;
        else if (m_camera_zoom_amt > m_zoom_max)
            m_camera_zoom_amt = m_zoom_max;

        undo_camera_custom_pos();
    }

    /// <summary>
    /// Does nothing if the spin is already on, so repeated calls do not restart its short start
    /// delay.
    /// </summary>
    public void StartRotatingImmediateAnim() {
        if (m_car_constant_rotation)
            return;

        m_car_constant_rotation = true;
        m_car_constant_speed = 0;
        m_car_rotate_delay = DELAY_WHEN_STARTING_SPIN;
    }

    public void Update() {
        UIGarageScene GarageUIScript = UIGarage.GetGarageUIScript();

        // The constant spin and the eased turn to an angle are exclusive branches; SetCarRotation
        // clears the spin flag, so only one of them drives the yaw.
        if (m_car_constant_rotation) {
            if (m_car_rotate_delay > 0f) {
                m_car_rotate_delay -= Time.deltaTime;
                if (m_car_rotate_delay < 0)
                    m_car_rotate_delay = 0;

                m_car_constant_speed = 0;
            } else {
                Vector3 new_rot = GarageUIScript.GetWorldRelativeRotation();
                if (m_car_constant_speed < CONSTANT_ROT_SPEED) {
                    m_car_constant_speed += Time.deltaTime * 10f;

                    if (m_car_constant_speed > CONSTANT_ROT_SPEED)
                        m_car_constant_speed = CONSTANT_ROT_SPEED;
                }
                // The yaw decreases, and when it reaches 0 or below it wraps up by 360.
                new_rot.y -= Time.deltaTime * m_car_constant_speed;
                if (new_rot.y <= 0f)
                    new_rot.y += 360f;
                GarageUIScript.SetWorldRelativeRotation(new_rot);
            }
        } else if (m_car_rotating_to_angle) {
            Vector3 new_rot = GarageUIScript.GetWorldRelativeRotation();
            m_car_desired_rot_t += Time.deltaTime;
            // Once the elapsed time passes TIME_OF_FAST_ROT, the exact target is written and the
            // move ends, so the final angle does not depend on frame timing.
            if (m_car_desired_rot_t > TIME_OF_FAST_ROT) {
                new_rot.y = m_car_desired_y_rot;
                m_car_rotating_to_angle = false;
            } else {
                new_rot.y = Mathf.SmoothStep(m_car_started_y_rot, m_car_desired_y_rot, m_car_desired_rot_t / TIME_OF_FAST_ROT);
            }
            GarageUIScript.SetWorldRelativeRotation(new_rot);
        }

        if (m_camera_rotating_to_angle) {
            m_camera_desired_rot_t += Time.deltaTime;
            if (m_camera_desired_rot_t > TIME_OF_FAST_ROT) {
                GarageUIScript.SetCameraLocalRotation(m_camera_desired_rot);
                m_camera_rotating_to_angle = false;
            } else {
                GarageUIScript.SetCameraLocalRotation(Vector3.Lerp(m_camera_started_rot, m_camera_desired_rot, Mathf.SmoothStep(0f, 1f, m_camera_desired_rot_t / TIME_OF_FAST_ROT)));
            }
        }

        if (m_camera_translating_to_pos) {
            m_camera_desired_pos_t += Time.deltaTime;
            if (m_camera_desired_pos_t > TIME_OF_FAST_ROT) {
                GarageUIScript.SetCameraLocalPosition(m_camera_desired_pos);
                m_camera_translating_to_pos = false;
            } else {
                GarageUIScript.SetCameraLocalPosition(Vector3.Lerp(m_camera_started_pos, m_camera_desired_pos, Mathf.SmoothStep(0f, 1f, m_camera_desired_pos_t / TIME_OF_FAST_ROT)));
            }
        }

        if (m_remove_camera_zoom) {
            m_remove_camera_zoom_t -= Time.deltaTime;
            if (m_remove_camera_zoom_t <= 0f) {
                m_remove_camera_zoom_t = 0f;
                m_camera_zoom_amt = m_zoom_center;
                m_remove_camera_zoom = false;
            } else {
                // Because t runs from TIME_OF_FAST_ROT down to 0, the ratio runs from 1 to 0 and
                // the zoom moves from the saved value to the center.
                m_camera_zoom_amt = Mathf.SmoothStep(m_zoom_center, m_remove_camera_zoom_was, m_remove_camera_zoom_t / TIME_OF_FAST_ROT);
            }
        }

        // The zoom amount is scaled by the range width: with the default range, 1.75 / 3.5 gives
        // 0.5. A negative zoom gives a negative ratio, so the offset is then applied in reverse.
        float pos_t = m_camera_zoom_amt / (m_zoom_max - m_zoom_min);
        // The zoom transform's world forward, turned back into its own space, is its local forward
        // axis. The zoom position is that axis times the zoom amount plus the scaled offset, and
        // it is recomputed every frame even when nothing changed.
        GarageUIScript.SetZoomPosition(
            GarageUIScript.GetZoomTransform().InverseTransformDirection(
                GarageUIScript.GetZoomTransform().forward.normalized
            ) * m_camera_zoom_amt + m_zoom_offset * pos_t
        );
    }
}
