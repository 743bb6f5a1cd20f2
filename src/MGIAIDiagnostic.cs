/*
 * Per-car Unity debug overlay that draws AI and physics diagnostics in the world and on screen.
 * Awake subscribes to a late-start event, and BecomeEnabled runs only if the provider manager
 * allows AI diagnostics. BecomeEnabled creates the shared white texture and gizmo drawer,
 * registers with the replay controller and hooks do_onGUI into the relayer's OnGUI event. Each
 * frame, Update draws world gizmos and do_onGUI draws screen panels, but only on the instance
 * whose car index matches the focus car of viewport 0. Both fetch a fresh AIDebug.Diags through
 * PhysDLL.AIGetDiags, while the replay ticks recorded here bound the chart window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using DORNEMEX;

/// <summary>
/// The replay controller drives the two IReplayableElement methods below, which keep the tick
/// counters that draw_chart reads.
/// </summary>
public class MGIAIDiagnostic : MonoBehaviour, IReplayableElement {
  /// <summary>
  /// Set only by BecomeEnabled; Update does nothing until it is true, and BecomeEnabled returns
  /// early once it is set so the event hooks are not added twice.
  /// </summary>
  private bool m_enabled;

  /// <summary>
  /// Member order is significant: draw_ai_diagnostics turns bit i of aid.msg into the member whose
  /// value is i. For example, bit 0 shows ADJUSTED_TARGET_FOR_PIT and bit 4 shows BUMP, so
  /// inserting or reordering members changes the label shown for every later bit.
  /// </summary>
  private enum AIDebugMessage {
    ADJUSTED_TARGET_FOR_PIT,
    ANTISTRAND,
    APPLY_CHECK,
    ASLEEP,
    BUMP,
    CONTACT_EFFECT,
    CONTACT_SLOWDOWN,
    CONTACT_BAD_LANE,
    CHECKER_SPEED_LIMIT,
    CHECKERACT_L,
    CHECKERACT_R,
    CRASH,
    DISABLED,
    DONTMOVE,
    EXCEPTION,
    FIX_RACETARGET_LAT,
    FOUROFF,
    PUSH,
    PUSH_SLOWDOWN,
    LONYIELD,
    PASSOVER_ON_L,
    PASSOVER_ON_R,
    PIT_DESIRE,
    PIT_LEAVING,
    PIT_TARGET,
    PUSHPASS_FREEZE,
    STEER_HYSTERIA,
    TROUBLE,
    TROUBLE_REPORTING,
    YELL_TARGET,
    HIGHLINE_EFFECT,
    HIGHLINE_FADE,
    HIGHLINE_GAIN,
    DRAFTBUDDY_IS_AHEAD,
    DRAFTBUDDY_IS_BEHIND,
    NO_THROTTLE,
    DRAFTBUDDY_SHOULD_NOT_BUMP,
    HANGOUT_ZONE,
    IS_HANGING_OUT,
  }

  /// <summary>
  /// Set by Initialize; compared against the focus car each frame and passed to PhysDLL, the
  /// physics provider and the record provider to select this car's data.
  /// </summary>
  private int m_car_index;

  /// <summary>
  /// Static, so these toggles are shared by every instance; the top bar in do_onGUI edits them, and
  /// the settings carry over when focus moves to another car.
  /// </summary>
  private static bool m_show_gizmos;
  private static bool m_show_centerline;
  private static bool m_enable_buttons;    

  /// <summary>
  /// During recording both ticks advance together, but playback moves only m_last_tick, so
  /// m_max_tick keeps the furthest recorded tick and draw_chart never reads past it.
  /// </summary>
  private int m_last_tick, m_max_tick;

  void IReplayableElement.UpdateRecording (int tick) { m_last_tick = tick; m_max_tick = tick; }
  void IReplayableElement.UpdatePlayback (int tick) { m_last_tick = tick; }

  private void notify_replay_status(DORNEMEXReplayController.Mode mode) {
  }

  private DORNEMEXGizmos m_gz;

  /// <summary>
  /// Every screen rectangle in this class is drawn from this 1x1 white texture tinted by GUI.color,
  /// so it must exist before any OnGUI drawing; BecomeEnabled creates it before subscribing
  /// do_onGUI.
  /// </summary>
  void make_white_tex() {
    m_white_tex = new Texture2D(1, 1);
    m_white_tex.SetPixel(0, 0, Color.white);
    m_white_tex.Apply();
  }

  /// <summary>
  /// Casts a ray straight down from y=100 for 200 units against the Terrain layer, so only ground
  /// between y=100 and y=-100 is found. A hit returns the ground point raised 2 units so gizmos sit
  /// above the surface; a miss falls back to y=2 on a flat plane.
  /// </summary>
  private static Vector3 get_3d_v(CalmeNo.Point2D p, out RaycastHit hit) {
    // NameToLayer gives a layer index, and shifting 1 by it turns that index into the bit mask
    // Physics.Raycast expects.
    int src_terrain_layer = 1 << LayerMask.NameToLayer("Terrain");

    var ray_start = new Vector3(p.x, 100, p.y);
    float height = 0.0f;
    if (Physics.Raycast(ray_start, Vector3.down, out hit, 200, src_terrain_layer)) {
      height = hit.point.y;
      return new Vector3(hit.point.x, height + 2, hit.point.z);
    } else {
      return new Vector3(p.x, 2, p.y);
    }
  }

  /// <summary>
  /// Convenience overload for callers that only need the lifted point and not the raycast hit.
  /// </summary>
  private static Vector3 get_3d_v(CalmeNo.Point2D p) {
    RaycastHit hit;
    return get_3d_v(p, out hit);
  }

  /// <summary>
  /// Asks PhysDLL for centerline segments with increasing index until it returns false. For each
  /// segment it draws a white line across the track: TurnRight of the direction seg.r gives the
  /// sideways normal, and the ends lie half the width on either side. For example, width 12 puts
  /// the ends 6 units left and right of seg.p.
  /// </summary>
  private void draw_centerline() {
    AIDebug.ILSeg seg;
    for (int i = 0; PhysDLL.ILResGetCenterlinePoint(out seg, i); ++i) {
      var normal = CalmeNo.Util.TurnRight(seg.r);
      var left = CalmeNo.Point2D.AddScaled(seg.p, normal, 0.5f * seg.width);
      var right = CalmeNo.Point2D.AddScaled(seg.p, normal, -0.5f * seg.width);
      m_gz.DrawLine(Color.white, get_3d_v(left), get_3d_v(right));
    }
  }

  /// <summary>
  /// Only the x and z of the wheel position are used; the terrain is re-sampled there and a 10-unit
  /// white line is drawn from the hit point along the surface normal.
  /// </summary>
  private void draw_terrain_normal(CalmeNo.Point3D pos) {
    RaycastHit hit;
    get_3d_v(new CalmeNo.Point2D(pos.x, pos.z), out hit);
    m_gz.DrawLine(Color.white, hit.point, hit.point + hit.normal * 10.0f);
  }

  private void draw_terrain_normals() {
    // One packet read supplies all four wheel positions for the same frame.
    var packet = DORNEMEXPhysXProvider.GetGlobal().GetCarPacket(m_car_index);
    draw_terrain_normal(packet.wheel_lf.f.pos);
    draw_terrain_normal(packet.wheel_rf.f.pos);
    draw_terrain_normal(packet.wheel_lr.f.pos);
    draw_terrain_normal(packet.wheel_rr.f.pos);
  }

  /// <summary>
  /// Converts the rigidbody's local centre of mass to world space, marks it with a small sphere,
  /// and draws 6-unit axes through it: red for right, green for up and blue for forward.
  /// </summary>
  private void draw_center_of_mass() {
    var rigidbody = this.GetComponent<Rigidbody>();
    var center = this.transform.TransformPoint(rigidbody.centerOfMass);
    m_gz.DrawSphere(Color.white, center, 0.1f);

    m_gz.DrawLine(Color.red, center + this.transform.right * 3, center - this.transform.right * 3);
    m_gz.DrawLine(Color.green, center + this.transform.up * 3, center - this.transform.up * 3);
    m_gz.DrawLine(Color.blue, center + this.transform.forward * 3, center - this.transform.forward * 3);
  }

  /// <summary>
  /// Kinds 0 to 3 get distinct colours; any other kind value is drawn black.
  /// </summary>
  private Color get_color_for_force(int kind) {
    switch (kind) {
    case 0:     return Color.red;
    case 1:     return Color.green;
    case 2:     return Color.blue;
    case 3:     return Color.white;
    default:    return Color.black;
    }
  }

  /// <summary>
  /// Only the first force_cnt entries of aid.forces are valid. Positions go through TransformPoint
  /// and forces through TransformVector, which applies rotation and scale but not translation. Each
  /// force is drawn as a line whose length is the force times a fixed scale.
  /// </summary>
  private void draw_forces(ref AIDebug.WheelDiags aid) {
    for (int i = 0; i < aid.force_cnt; ++i) {
      var f = aid.forces[i];
      var pos = this.transform.TransformPoint(f.pos);
      var force = this.transform.TransformVector(f.force);
      m_gz.DrawLine(get_color_for_force(f.kind), pos, pos + force * 0.2247191f);
    }
  }

  /// <summary>
  /// Physics gizmos (centre of mass, terrain normals, per-wheel forces) are drawn only for player
  /// cars, each behind its own toggle; target gizmos are drawn for any focused car. The white
  /// sphere is the race target. The blue one is that target shifted along targ_aid.right by
  /// race_moveout. Yellow and green mark the check and contact targets when they differ.
  /// </summary>
  private void draw_target_gizmos(ref AIDebug.Diags aid) {
    if (DORNEMEXGameMaster.GetGlobal().IsPlayerCar(m_car_index)) {
      if (m_gizmo_show_center_of_mass) { draw_center_of_mass(); }
      if (m_gizmo_show_terrain_normals) { draw_terrain_normals(); }
      for (int i = 0; i < PhysType.LCarPacket.MAX_WHEELS; ++i) {
        if (!m_gizmo_show_wheel_forces[i]) { continue; }
        draw_forces(ref aid.phys_diags.wheel[i]);
      }
    }

    var targ_aid = aid.targ_info;
    var race_target = get_3d_v(targ_aid.race_targ);
    var race_moveout = CalmeNo.Point2D.AddScaled(targ_aid.race_targ, targ_aid.right, targ_aid.race_moveout);
    var race_moveout_v = get_3d_v(race_moveout);
    m_gz.DrawSphere(Color.white, race_target, 0.25f);
    m_gz.DrawSphere(Color.blue, race_moveout_v, 0.25f);
    m_gz.DrawLine(Color.blue, race_target, race_moveout_v);

    // Comparing squared distances avoids a square root: the yellow check marker appears only when
    // it is more than 0.05 units (0.0025 squared) from the moveout point.
    if (CalmeNo.Util.DistanceBetweenSqr(race_moveout, targ_aid.check_targ) > DORNEMEXMath.Square(0.05f)) {
      var check_v = get_3d_v(targ_aid.check_targ);
      m_gz.DrawSphere(Color.yellow, check_v, 0.25f);
      m_gz.DrawLine(Color.yellow, race_moveout_v, check_v);
    }

    // The green contact marker is compared against the check target, not the moveout point, but
    // its line is still drawn from the moveout point.
    if (CalmeNo.Util.DistanceBetweenSqr(targ_aid.contact_targ, targ_aid.check_targ) > DORNEMEXMath.Square(0.05f)) {
      var contact_v = get_3d_v(targ_aid.contact_targ);
      m_gz.DrawSphere(Color.green, contact_v, 0.25f);
      m_gz.DrawLine(Color.green, race_moveout_v, contact_v);
    }
  }

  /// <summary>
  /// Draws a 1.5-unit black bar above and behind the car, then a fill whose width fraction is
  /// draft_gauge * 0.1. The offset keeps the fill anchored at the bar's left end. Example: gauge 5
  /// gives wid 0.5, draft_wid 0.75 and offset (-1.5+0.75)/2 = -0.375, so the fill covers the left
  /// half. The fill turns white only when wid is exactly 1.
  /// </summary>
  private void draw_draft_diags() {
    var bar_root_pos = transform.position + transform.up * 0.85f + transform.forward * -2.45f;
    m_gz.DrawCube(Color.black, bar_root_pos, new Vector3(1.5f, 0.05f, 0.05f), transform.rotation);

    var wid = DORNEMEXPhysXProvider.GetGlobal().GetCarPacket(m_car_index).draft_gauge * 0.1f;
    if (wid > 0.01f) {
      var draft_wid = 1.5f * wid;
      var offset = (-1.5f + draft_wid) * 0.5f;
      m_gz.DrawCube(
          wid == 1.0f ? Color.white : Color.yellow,
          bar_root_pos + transform.right * offset + transform.forward * -0.05f,
          new Vector3(draft_wid, 0.05f, 0.05f),
          transform.rotation);
    }
  }

  private Texture2D m_white_tex;

  /// <summary>
  /// VIEWPORT_IDX picks the viewport whose focus car decides which instance draws; DEF_RECT_HIT
  /// serves as both a screen margin and a bar row height.
  /// </summary>
  private const int VIEWPORT_IDX = 0;
  private const float DEF_RECT_HIT = 30.0f;

  /// <summary>
  /// The bar starts at x and extends max_wid * f; taking min and max lets a negative f grow the bar
  /// leftward. Example: x=500, max_wid=200, f=-0.5 gives a rect from 400 to 500.
  /// </summary>
  private void draw_horiz_rect(Color col, float x, float y, float max_wid, float hit, float f) {
    GUI.color = col;
    var left = DORNEMEXMath.Min(x, x + max_wid * f);
    var right = DORNEMEXMath.Max(x, x + max_wid * f);
    GUI.DrawTexture(new Rect(left, y, right - left, hit), m_white_tex);
  }

  /// <summary>
  /// Vertical counterpart of draw_horiz_rect: screen y grows downward, so a negative f grows the
  /// bar upward from y.
  /// </summary>
  private void draw_vert_rect(Color col, float x, float y, float max_hit, float wid, float f) {
    GUI.color = col;
    var top = DORNEMEXMath.Min(y, y + max_hit * f);
    var bottom = DORNEMEXMath.Max(y, y + max_hit * f);
    GUI.DrawTexture(new Rect(x, top, wid, bottom - top), m_white_tex);
  }

  /// <summary>
  /// Draws a square of half-size rad centred on (x, y), unlike the rect helpers that anchor at a
  /// corner.
  /// </summary>
  private void draw_square(float x, float y, Color col, float rad) {
    var r = new Rect(x - rad, y - rad, rad*2.0f, rad*2.0f);
    GUI.color = col;
    GUI.DrawTexture(r, m_white_tex);
  }

  private void handle_key() { }

  /// <summary>
  /// True only for finite numbers; used to assert that diagnostic values from the DLL are usable
  /// before they are mapped to screen coordinates.
  /// </summary>
  private static bool IsReal(float f) {
    return !float.IsNaN(f) && !float.IsInfinity(f);
  }

  /// <summary>
  /// Lateral offsets from -half to +half track width map across the rect from left to right.
  /// Longitudinal distances from -5 to 70 map from the rect's bottom edge to its top, so cars
  /// further ahead appear higher.
  /// </summary>
  private static CalmeNo.Point2D xform_soc_to_screen(Rect track_rect, float track_wid, CalmeNo.Point2D lonspace_pt) {
    var x = DORNEMEXMath.Map(-0.5f * track_wid, 0.5f * track_wid, track_rect.x, track_rect.x + track_rect.width, lonspace_pt.x);
    var y = DORNEMEXMath.Map(-5.0f, 70.0f, track_rect.y + track_rect.height, track_rect.y, lonspace_pt.y);
    return new CalmeNo.Point2D(x, y);
  }

  /// <summary>
  /// Draws a car as 8 stacked slices interpolated from nose to tail, so a car whose nose and tail
  /// have different lateral offsets appears slanted. Each slice is one eighth of the nose-to-tail
  /// screen span tall, and every car uses the width passed in.
  /// </summary>
  private void new_draw_soc_car(Rect track_rect, float track_wid, float car_wid,
      CalmeNo.Point2D nose_dl, CalmeNo.Point2D tail_dl, CalmeNo.Point2D dv, Color c) {
    var top = xform_soc_to_screen(track_rect, track_wid, nose_dl);
    var bottom = xform_soc_to_screen(track_rect, track_wid, tail_dl);

    var car_screenwid = track_rect.width * car_wid / track_wid;
    var car_screenhit = DORNEMEXMath.Abs(bottom.y - top.y) / 8.0f;

    for (var i = 0; i < 8; ++i) {
      // frac runs i/7 from 0 at the nose to 1 at the tail. At i=7 the slice top is bottom.y minus
      // one slice height, so the last slice ends exactly at the tail.
      var frac = (float)i / (float)DORNEMEXMath.iMax(1, 8 - 1);
      var car_x = DORNEMEXMath.Interpolate(top.x, bottom.x, frac);
      var car_y = DORNEMEXMath.Interpolate(top.y, bottom.y - car_screenhit, frac);
      var r = new Rect(car_x - 0.5f * car_screenwid, car_y, car_screenwid, car_screenhit);
      GUI.color = c;
      GUI.DrawTexture(r, m_white_tex);
    }
  }

  /// <summary>
  /// Proximity panel in the car's own frame. The own car sits at its lateral position cur_d1.x,
  /// with its nose at longitudinal 0 and its tail at -car_length. Each nearby car's nose and tail
  /// offsets are added to that lateral position and drawn with the own car's width. The car the AI
  /// reports as its contact car is red and the others are yellow.
  /// </summary>
  private void draw_soc(Rect track_rect, ref AIDebug.Diags aid) {
    var cur_track_wid = aid.cur_track_wid;
    var cur_d1 = aid.p;
    var prox = aid.prox;
    var prox_cnt = aid.prox_cnt;

    // Mapping NaN or infinity into screen space would break every rect drawn from it, so these
    // inputs are checked first.
    DORNEMEXDebug.Assert(IsReal(cur_track_wid));
    DORNEMEXDebug.Assert(IsReal(cur_d1.x));
    DORNEMEXDebug.Assert(IsReal(cur_d1.y));

    // draw background
    GUI.color = new Color(0,0,0,0.5f);
    GUI.DrawTexture(track_rect, m_white_tex);

    // car
    new_draw_soc_car(track_rect, cur_track_wid, aid.car_width,
        new CalmeNo.Point2D(cur_d1.x, 0),
        new CalmeNo.Point2D(cur_d1.x, -aid.car_length),
        new CalmeNo.Point2D(0,0),
        Color.grey);

    // now the contacts
    for (int i = 0; i < prox_cnt; ++i) {
      var pi = prox[i];
      // Car numbers are expected to fall in 0 to 59.
      DORNEMEXDebug.Assert(pi.car_number >= 0 && pi.car_number < 60);

      var col = (pi.car_number == aid.contact_car) ? Color.red : Color.yellow;
      new_draw_soc_car(track_rect, cur_track_wid, aid.car_width,
          CalmeNo.Point2D.Add(new CalmeNo.Point2D(cur_d1.x, 0), pi.nose_dl),
          CalmeNo.Point2D.Add(new CalmeNo.Point2D(cur_d1.x, 0), pi.tail_dl),
          pi.dv,
          col);
    }
  }

  /// <summary>
  /// Places the panel at the right edge, 30 pixels from the top and right, one fifth of the screen
  /// wide (integer division) and three quarters tall.
  /// </summary>
  private void draw_soc(ref AIDebug.Diags aid) {
    var wid = Screen.width / 5;
    var hit = Screen.height * 0.75f;

    var track_rect = new Rect(
        Screen.width - wid - DEF_RECT_HIT, DEF_RECT_HIT,
        wid, hit);

    draw_soc(track_rect, ref aid);
  }

  /// <summary>
  /// Three 30-pixel rows centred on the screen: steering, lite steering, then brake and throttle
  /// sharing one row. A full-scale value fills half the panel width from the centre. Text labels
  /// overlay the same area; vertical rigidbody speed is divided by 0.3048 to turn metres per second
  /// into feet per second.
  /// </summary>
  private void draw_controls(int focus_idx, ref AIDebug.Diags aid) {
    var x = Screen.width * 0.5f;
    var x_mid = Screen.width / 2;

    var y = 50.0f;
    var dy = DEF_RECT_HIT;
    var wy = y;

    // draw background
    GUI.color = new Color(0,0,0,0.5f);
    GUI.DrawTexture(new Rect(x_mid - x * 0.5f, y, x, dy * 3), m_white_tex);

    // steer
    if (DORNEMEXMath.Abs(aid.steer) > 0.001f) {
      draw_horiz_rect(Color.blue, x_mid, wy, x * 0.5f, dy, aid.steer);
    }
    wy += dy;

    // lite steer
    if (DORNEMEXMath.Abs(aid.lite_steer) > 0.001f) {
      draw_horiz_rect(Color.black, x_mid, wy, x * 0.5f, dy, aid.lite_steer);
    }
    wy += dy;

    // brake & throttle
    if (aid.brake > 0.0f) {
      // Brake is negated so it grows left of centre, while throttle grows right on the same row.
      draw_horiz_rect(Color.red, x_mid, wy, x * 0.5f, dy, -aid.brake);
    }
    if (aid.throttle > 0.0f) {
      draw_horiz_rect(Color.green, x_mid, wy, x * 0.5f, dy, aid.throttle);
    }
    wy += dy;

    // draw actual controls 
    var rigid = GetComponent<Rigidbody>();
    // Gear comes from the packet of focus_idx, while the vertical speed comes from this object's
    // own Rigidbody.
    var packet = DORNEMEXPhysXProvider.GetGlobal().GetCarPacket(focus_idx);

    GUI.color = Color.white;
    var th = 20.0f;
    var ty = y;
    var tx = x_mid - x * 0.5f;
    GUI.Label(new Rect(tx, ty, 200, th), string.Format("{0:F1}FT/s", rigid.velocity.y / 0.3048f)); ty += th;
    GUI.Label(new Rect(tx, ty, 200, th), string.Format("{0:F2} clutch", aid.clutch)); ty += th;
    GUI.Label(new Rect(tx, ty, 200, th), string.Format("{0} gear", packet.gear)); ty += th;
  }

  /// <summary>
  /// Text-only panel at a fixed spot, one 20-pixel line per item: car index and skill factors, the
  /// current tick, an optional pit-strategy message, the speed error, the hated car and each set
  /// message bit.
  /// </summary>
  private void draw_ai_diagnostics(ref AIDebug.Diags aid) {
    GUI.color = new Color(0,0,0,0.8f);
    GUI.DrawTexture(new Rect(20, 100, 300, 300), m_white_tex);
    GUI.contentColor = Color.white;
    GUI.color = Color.white;

    var ty = 100f;
    GUI.Label(new Rect(20, ty, 300, 20), String.Format("car={2} skill={0} catchup={1}", aid.skill_factor, aid.catchup_speed_factor, m_car_index)); ty += 20;
    GUI.Label(new Rect(20, ty, 300, 20), String.Format("tick {0}", m_last_tick)); ty += 20;
    if ((aid.pit_strat_message != null) && (aid.pit_strat_message != "")) {
      GUI.Label(new Rect(20, ty, 1500, 20), String.Format("pit-strat {0}", aid.pit_strat_message)); ty += 20;
    }

    var ac = aid.targ_info;
    var spd_diff = ac.race_speed - aid.speed;
    // spd_diff is the race target speed minus the current speed, so a negative value is labelled
    // OVERSPEED; the number shown is that difference times a fixed scale.
    GUI.Label(new Rect(20, ty, 300, 20), String.Format("{0} {1}", (spd_diff < 0) ? "OVERSPEED" : "UNDERSPEED", spd_diff / 0.44444444f)); ty += 20;

    // -1 means no hated car, so the line is skipped.
    if (aid.hate_car != -1) {
      GUI.Label(new Rect(20, ty, 300, 20), String.Format("HATES CAR {0}", aid.hate_car)); ty += 20;
    }

    long msg = aid.msg;
    // Walks the bits of msg from lowest to highest, stopping as soon as no set bits remain. For
    // example, msg = 0b10010 prints ANTISTRAND and BUMP. The i < 64 limit matters because msg is a
    // signed long and >>= copies the sign bit, so a set top bit would never shift to zero. Bits
    // past the last enum member print as their number.
    for (int i = 0; (i < 64) && (msg != 0); msg >>= 1, ++i) {
      if ((msg & 0x01) != 0) {
        var m = ((AIDebugMessage)i).ToString();
        GUI.Label(new Rect(20, ty, 300, 20), m); ty += 20;
      }
    }
  }

  /// <summary>
  /// These buttons show only when the AI-Buttons toggle is on. The first four send a command string
  /// and integer code to PhysDLL for this car; the last reconfigures the TV camera.
  /// </summary>
  private void draw_buttons() {
    var y = 20.0f;
    var wid = 200.0f;
    var x = Screen.width - wid;
    var hit = 20.0f;

    GUI.color = Color.white;
    GUI.contentColor = Color.white;

    if (m_enable_buttons) {
      if (GUI.Button(new Rect(x, y, wid, hit), "Hand of God: Engine")) { PhysDLL.AIDebugCommand(m_car_index, "hand-of-god", 2); }
      y += hit;
      if (GUI.Button(new Rect(x, y, wid, hit), "Hand of God: Blow Tire")) { PhysDLL.AIDebugCommand(m_car_index, "hand-of-god", 0); }
      y += hit;
      if (GUI.Button(new Rect(x, y, wid, hit), "Hand of God: Damage Tire")) { PhysDLL.AIDebugCommand(m_car_index, "hand-of-god", 1); }
      y += hit;
      if (GUI.Button(new Rect(x, y, wid, hit), "Go To Pit")) { PhysDLL.AIDebugCommand(m_car_index, "pit", 2); }
      y += hit;
      if (GUI.Button(new Rect(x, y, wid, hit), "Random TV Camera")) { PhysDLL.CameraConfigureTV(2); }
    }
  }

  /// <summary>
  /// Steps through 1, 2.5, 5, 10, 25, 50, 100 and so on, returning the first limit strictly above
  /// max. For example, 3.2 gives 5 and exactly 5 gives 10; any max below 1 gives 1.
  /// </summary>
  private static float round_up_to_next_nice_limit(float max) {
    float x = 1.0f;
    while (true) {
      if (max < x) { return x; }
      x *= 2.5f;
      if (max < x) { return x; }
      x *= 2.0f;
      if (max < x) { return x; }
      x *= 2.0f;
    }
  }

  /// <summary>
  /// Charts up to the last 256 ticks in the bottom-right quarter of the screen. max_elem_f sets the
  /// vertical scale, and a negative scale means there is nothing to draw. Bars for positive values
  /// extend down from the middle line and negative ones up, since screen y grows downward. Values
  /// that is_warn_value accepts are drawn white and the rest black, and the scale is printed at the
  /// panel's top-left.
  /// </summary>
  private void draw_chart(Func<int, float> f, Func<int, int, Func<int, float>, float> max_elem_f, Func<float, bool> is_warn_value) {
    int longest_winlength = 256;
    // The window is inclusive of the current tick. For example, last tick 1000 gives t0 = 744 and
    // t1 = 1001 (if m_max_tick is at least 1000), which is 257 bars.
    int t0 = DORNEMEXMath.iMax(m_last_tick - longest_winlength, 0);
    int t1 = DORNEMEXMath.iMin(m_last_tick, m_max_tick) + 1;
    if (t0 >= t1) { return; }
    float max = max_elem_f(t0, t1, f);
    if (max < 0.0f) { return; }

    int n = t1 - t0;
    var wid = Screen.width * 0.5f;
    var hit = Screen.height * 0.5f;
    float dx = wid / (float)(n);
    float my = Screen.height - (hit * 0.5f);
    float mx = Screen.width - (wid * 0.5f);
    float x = mx - (wid * 0.5f);

    var off_col = Color.black;
    var on_col = Color.white;
    GUI.color = off_col;

    for (int i = 0; i < n; ++i, x += dx) {
      float v = f(t0 + i);
      // Bar length is half the panel height times |v / max|, so a value equal to the scale reaches
      // the panel edge and larger values extend past it.
      float len = (hit * 0.5f) * DORNEMEXMath.Abs(v / max);

      var rect = new Rect(x, (v > 0.0f) ? my : my - len, dx, len);
      var should_be_warned = is_warn_value(v);
      if (should_be_warned) { GUI.color = on_col; }
      GUI.DrawTexture(rect, m_white_tex);
      if (should_be_warned) { GUI.color = off_col; }
    }
    GUI.Label(new Rect(mx - wid * 0.5f, my - hit * 0.5f, 100, 20), String.Format("{0:F2}", max));
  }

  /// <summary>
  /// Returns the largest absolute value in the window, rounded up to a nice limit. For example, min
  /// -3.2 and max 1.5 give 3.2, which rounds to 5. A peak of 0.01 or less returns -1, which tells
  /// draw_chart to draw nothing.
  /// </summary>
  private static float default_max_elem_func(int t0, int t1, Func<int, float> data_f) {
    var min = float.MaxValue;
    var max = float.MinValue;
    for (var t = t0; t < t1; ++t) {
      var f = data_f(t);
      min = DORNEMEXMath.Min(min, f);
      max = DORNEMEXMath.Max(max, f);
    }
    var x = DORNEMEXMath.Max(DORNEMEXMath.Abs(min), DORNEMEXMath.Abs(max));
    if (x <= 0.01f) {
      return -1;
    }
    x = round_up_to_next_nice_limit(x);

    return x;
  }

  /// <summary>
  /// Default chart: automatic scale and no warning colours.
  /// </summary>
  private void draw_chart(Func<int, float> f) {
    draw_chart(f, default_max_elem_func, x => false);
  }

  /// <summary>
  /// Builds a chart action that captures the wheel's force limit: the scale is fixed to that limit,
  /// and bars above it turn white. Returning a closure lets the wheel panel store it in
  /// m_wheelchart_f and redraw it on later frames.
  /// </summary>
  private Action<Func<int, float>> draw_total_wheel_load_chart(float wheel_force_limit) {
    return f => {
      draw_chart(f,
          (int t0, int t1, Func<int, float> g) => { return wheel_force_limit; },
          x => { return x > wheel_force_limit; });
    };
  }

  /// <summary>
  /// Flips the sign for left wheels so mirrored values, such as camber, read the same way on both
  /// sides.
  /// </summary>
  private static float negate_left(bool is_left, float v) {
    return is_left ? -v : v;
  }

  private Func<int, float> make_wheel_chartdata_func(int wheel_idx, Func<AIDebug.WheelDiags, float> f) {
    return tick => {
      return 0.0f;
    };
  }

  /// <summary>
  /// Selects which detail set draw_phys_wheels shows; the Mode button cycles it through 0 to 5.
  /// </summary>
  private int m_phys_mode;

  /// <summary>
  /// Draws a wheel panel in the bottom-left, one third of the screen wide and half its height, with
  /// each wheel in a quadrant. Every wheel gets a red load bar, a grip dot and text that depends on
  /// m_phys_mode. A chart chosen from any wheel is drawn after all four wheels.
  /// </summary>
  private void draw_phys_wheels(ref AIDebug.Diags aid) {
    const int PM_LAT_GRIP = 0;
    const int PM_TA_DETAILS = 1;
    const int PM_SUSP = 2;
    const int PM_TEMPS = 3;
    const int PM_CAMBER = 4;
    const int PM_BULGE = 5;
    const int PM_MAX = 6;

    // backgroud
    float x0 = 0, y0 = Screen.height * 0.5f;
    float wid = Screen.width / 3;
    float hit = Screen.height * 0.5f;

    // wy0 and wy1 are the x positions of the left and right wheel columns (a quarter and three
    // quarters across), and wx0 and wx1 are the y positions of the front and rear rows; the code
    // below uses them that way.
    float wy0 = x0 + wid * 0.25f, wy1 = x0 + wid * 0.75f;
    float wx0 = y0 + hit * 0.25f, wx1 = y0 + hit * 0.75f;

    var bg_col = new Color(0, 0, 0, 0.5f);
    draw_vert_rect(bg_col, x0, y0, hit, wid, 1.0f);

    GUI.color = Color.white;
    if (GUI.Button(new Rect(x0, y0 - 20, 50, 20), "Mode")) { m_phys_mode = (m_phys_mode + 1) % PM_MAX; }

    for (int wheel_idx = 0; wheel_idx < PhysType.LCarPacket.MAX_WHEELS; ++wheel_idx) {
      // Even indices are treated as left wheels and indices 2 and up as rear, so 0, 1, 2 and 3 are
      // placed front-left, front-right, rear-left and rear-right.
      var is_left = (wheel_idx & 1) == 0;
      var is_rear = wheel_idx >= 2;

      float wx = is_left ? wy0 : wy1;
      float wy = is_rear ? wx1 : wx0;

      var wheel = aid.phys_diags.wheel[wheel_idx];

      // A background bar of height 2 * load_max_hit sits with its base at wy + load_max_hit. The
      // red bar rises from the same base by message_load times that height, so a load of 0.5 fills
      // half.
      var load_max_hit = DORNEMEXMath.Min(hit, wid) * 0.25f * 0.8f;
      var load_wid = wid * 0.25f * 0.7f;
      var load_x = wx + wid * 0.25f - load_wid;
      draw_vert_rect(bg_col, load_x, wy + load_max_hit, 2.0f * load_max_hit, load_wid, -1.0f);
      draw_vert_rect(Color.red, load_x, wy + load_max_hit, 2.0f * load_max_hit, load_wid, -wheel.message_load);

      // The grip vector is drawn as a dot offset from the wheel centre (x right, y up). Lengths
      // above 1.2 are clamped to 1.2 and the dot turns white, so it stays inside the quadrant.
      var grip = wheel.message_grip;
      var grip_len = CalmeNo.Util.Length(grip);
      var c = Color.gray;
      if (grip_len > 1.2f) {
        c = Color.white;
        grip = CalmeNo.Util.SetLength(grip, 1.2f);
      }
      draw_square(wx + grip.x * load_max_hit, wy - grip.y * load_max_hit, c, load_max_hit * 0.1f);

      // label
      GUI.color = Color.white;
      GUI.Label(new Rect(wx + wid * 0.25f - 25, wy - hit * 0.25f, 25, 20), String.Format("{0}{1}", is_left ? "L" : "R", is_rear ? "R" : "F"));

      var margin_y = wy - hit * 0.25f;
      float dy = 17.0f, h = 20.0f, w = 150.0f;
      var wx_label = wx - wid * 0.25f;
      // Both helpers share margin_y through the closure, so each call places its text on the next
      // 17-pixel line under the wheel.
      Action<string> label = (s) => {
        GUI.Label(new Rect(wx_label, margin_y, w, h), s);
        margin_y += dy;
      };
      // Clicking Chart stores an action in the instance field m_wheelchart_f, so the chart keeps
      // being drawn on later OnGUI calls until Hide Chart clears it.
      Action<int, Action<Func<int, float>>, string, Func<AIDebug.WheelDiags, float>> label_with_wheelchart_f = (wi, f, s, chart_f) => {
        GUI.Label(new Rect(wx_label + 40, margin_y, w, h), s);
        if (GUI.Button(new Rect(wx_label, margin_y, 40, h), "Chart")) {
          m_wheelchart_f = () => { f(make_wheel_chartdata_func(wi, chart_f));};
        }
        margin_y += dy;
      };

      if (m_phys_mode == PM_TEMPS) {
        // For left wheels the outer temperature is listed first and for right wheels last, so the
        // outer edge always appears on the car's outside in the panel.
        var t0 = is_left ? wheel.outer_temp : wheel.inner_temp;
        var t1 = wheel.middle_temp;
        var t2 = is_left ? wheel.inner_temp : wheel.outer_temp;
        GUI.Label(new Rect(wx - load_wid * 0.8f, margin_y, w, h), String.Format("{0:F1}F", t0));
        GUI.Label(new Rect(wx, margin_y, w, h), String.Format("{0:F1}F", t1));
        GUI.Label(new Rect(wx + load_wid * 0.8f, margin_y, w, h), String.Format("{0:F1}F", t2));
        margin_y += dy;
        label(String.Format("{0:F1}psi", wheel.tire_pressure));
      }
      if (m_phys_mode == PM_TA_DETAILS) {
        label(String.Format("lat_speed: {0:F1}MPH", wheel.lat_speed));
        label(String.Format("lon_speed: {0:F1}MPH", wheel.lon_speed));
        label(String.Format("TanAlpha: {0:F4}", wheel.ta));
        label(String.Format("Terrain Grip: {0:F2}", wheel.terr_grip));
        label(String.Format("Terrain Drag: {0:F2}", wheel.terr_drag));
        label(String.Format("Terrain Fluct: {0:F2}", wheel.terr_fluct));
      }
      if (m_phys_mode == PM_CAMBER) {
        label(String.Format("Camber: {0:F2}deg", negate_left(is_left, wheel.camber)));
        margin_y += 3;
        label(String.Format("SG(With Camber): {0:F2}", wheel.sin_gamma));
        label(String.Format("TanAlpha: {0:F4}", wheel.ta));
        label(String.Format("Camber GF: {0:F2}", wheel.camber_grip_factor));
      }
      // A shock force of 0.01 or less in magnitude is not shown at all.
      if (m_phys_mode == PM_SUSP && DORNEMEXMath.Abs(wheel.shock_force) > 0.01f) {
        label(String.Format("Shock: {0:F0} LBS", wheel.shock_force));
      }
      if (m_phys_mode == PM_LAT_GRIP) {
        var wheel_limit = wheel.wheel_force_limit;

        label(String.Format("Lon Force: {0:F1} N", wheel.lon_force));
        label_with_wheelchart_f(wheel_idx, draw_chart, String.Format("Lat Force: {0:F1} N", wheel.lat_force), o => { return o.lat_force; });
        label_with_wheelchart_f(wheel_idx, draw_total_wheel_load_chart(wheel_limit), String.Format("Total Force: {0:F1} N", wheel.total_f()), o => { return o.total_f(); });

        // Flagged as clamped when the total force is within 1 N of the wheel's force limit.
        if (wheel.total_f() >= wheel_limit - 1.0f) {
          label(String.Format("CLAMPED"));
        }
      }
      if (m_phys_mode == PM_BULGE) {
        label(String.Format("current_stiff: {0:F2}", wheel.current_stiff));
        label(String.Format("current_drag: {0:F2}", wheel.current_drag));
      }
    }

    // charts?
    if (m_wheelchart_f != null) {
      m_wheelchart_f();

      GUI.color = Color.white;
      if (GUI.Button(new Rect(x0 + 50, y0 - 20, 120, 20), "Hide Chart")) { m_wheelchart_f = null; }
    }
  }

  /// <summary>
  /// Pending chart action from the Phys panel; null means no chart is shown.
  /// </summary>
  private Action m_wheelchart_f;

  /// <summary>
  /// Any index other than the four wheel constants returns "XX".
  /// </summary>
  private static string wheel_name(int idx) {
    switch (idx) {
      case PhysType.LCarPacket.WHEEL_LF: return "LF";
      case PhysType.LCarPacket.WHEEL_RF: return "RF";
      case PhysType.LCarPacket.WHEEL_LR: return "LR";
      case PhysType.LCarPacket.WHEEL_RR: return "RR";
      default: return "XX";
    }
  }

  /// <summary>
  /// Per-instance gizmo toggles; the wheel-force array is created in BecomeEnabled with every entry
  /// true, so draw_target_gizmos must not run before enabling.
  /// </summary>
  private bool m_gizmo_show_center_of_mass;
  private bool m_gizmo_show_terrain_normals;
  private bool[] m_gizmo_show_wheel_forces;

  /// <summary>
  /// Writes the toggle results straight back into the gizmo fields read by draw_target_gizmos
  /// during Update, with one wheel-force toggle per wheel.
  /// </summary>
  private void draw_gizmo_options() {
    var y = 20.0f;
    var wid = 200.0f;
    var x = Screen.width - wid;
    var hit = 20.0f;

    GUI.color = Color.white;
    GUI.contentColor = Color.white;

    GUI.Label(new Rect(x, y, wid, hit), string.Format("tick {0}", m_last_tick));
    y += hit;
    m_gizmo_show_center_of_mass = GUI.Toggle(new Rect(x, y, wid, hit), m_gizmo_show_center_of_mass, "Show Center Of Mass");
    y += hit;
    m_gizmo_show_terrain_normals = GUI.Toggle(new Rect(x, y, wid, hit), m_gizmo_show_terrain_normals, "Show Terrain Normals");
    y += hit;
    
    for (int i = 0; i < PhysType.LCarPacket.MAX_WHEELS; ++i) {
      m_gizmo_show_wheel_forces[i] =
        GUI.Toggle(new Rect(x, y, wid, hit), m_gizmo_show_wheel_forces[i], string.Format("Show Wheel Force {0}", wheel_name(i)));
      y += hit;
    }
  }

  /// <summary>
  /// Resolves the current event's track and the league's chassis, then shows which per-chassis
  /// race-track data entries are in use. A line reads "none" when either the chassis entry or its
  /// asset is missing. track_physics is read directly from the track data rather than per chassis.
  /// </summary>
  private void draw_racetrackdata_config() {
    var om = DORNEMEXOptionsHub.GetGlobal();
    var ei = om.GetEventInfo();
    var track = ei.track;
    var rtd = track.raceTrackData;
    var leagueman = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
    var li = leagueman.GetCurrentLeagueInfo();
    var chassis_id = li.chassisInfo.id;
    var ai_tuning = RaceTrackData.GetChassisData(rtd.ai_tuning, chassis_id);
    var driving_aids = RaceTrackData.GetChassisData(rtd.driving_aids, chassis_id);
    var lite_physics = RaceTrackData.GetChassisData(rtd.lite_physics, chassis_id);
    var track_physics = rtd.track_physics;
    var ghostcars = RaceTrackData.GetChassisData(rtd.ghostcars, chassis_id);
    var setup_data = RaceTrackData.GetChassisData(rtd.setups, chassis_id);

    var hit = 200.0f;
    var y = Screen.height - hit;
    var wid = 400.0f;
    var x = Screen.width - wid;
    var dy = 20.0f;

    GUI.color = new Color(0, 0, 0, 0.8f);
    GUI.DrawTexture(new Rect(x, y, wid, hit), m_white_tex);
    GUI.color = Color.white;

    // Two styles are drawn over the same rect, so each row shows the name left-aligned and its
    // value right-aligned.
    var label_style = new GUIStyle(GUI.skin.label);
    label_style.normal.textColor = Color.white;
    label_style.alignment = TextAnchor.MiddleLeft;
    var text_style = new GUIStyle(GUI.skin.label);
    text_style.normal.textColor = Color.white;
    text_style.alignment = TextAnchor.MiddleRight;

    Action<string, string> label = (l, t) => {
      var r = new Rect(x, y, wid, dy);
      GUI.Label(r, l, label_style);
      GUI.Label(r, t, text_style);
      y += dy;
    };
    label("ai_tuning", (ai_tuning == null || ai_tuning.ai_tuning == null) ? "none" : ai_tuning.ai_tuning.name);
    label("driving_aids", (driving_aids == null || driving_aids.driving_aids == null) ? "none" : driving_aids.driving_aids.name);
    label("lite_physics", (lite_physics == null || lite_physics.physics == null) ? "none" : lite_physics.physics.name);
    label("track_physics", (track_physics == null) ? "none" : track_physics.name);
    label("hangout", (lite_physics == null || lite_physics.hangout == null) ? "none" : lite_physics.hangout.name);
    label("ghostcar", (ghostcars == null || ghostcars.ghostcar == null) ? "none" : ghostcars.ghostcar.name);
    label("default_setup", (setup_data == null || setup_data.default_setup == null) ? "none" : setup_data.default_setup.name);
    label("advanced_setup", (setup_data == null || setup_data.advanced_setup == null) ? "none" : setup_data.advanced_setup.name);
  }

  /// <summary>
  /// Lists this car's lap times in a 600-pixel panel anchored at the bottom right, one 20-pixel row
  /// per lap, until the rows run out or the next row would pass the bottom of the screen.
  /// </summary>
  private void draw_laptimes(int car_idx) {
    var hit = 600.0f;
    var y = Screen.height - hit;
    var wid = 400.0f;
    var x = Screen.width - wid;
    var dy = 20.0f;

    GUI.color = new Color(0, 0, 0, 0.8f);
    GUI.DrawTexture(new Rect(x, y, wid, hit), m_white_tex);
    GUI.color = Color.white;

    var label_style = new GUIStyle(GUI.skin.label);
    label_style.normal.textColor = Color.white;
    label_style.alignment = TextAnchor.MiddleLeft;
    var text_style = new GUIStyle(GUI.skin.label);
    text_style.normal.textColor = Color.white;
    text_style.alignment = TextAnchor.MiddleRight;

    Action<string, string> label = (l, t) => {
      var r = new Rect(x, y, wid, dy);
      GUI.Label(r, l, label_style);
      GUI.Label(r, t, text_style);
      y += dy;
    };
    IEnumerator<CRecordProvider.CarInfo.LapTime> enumerator = DORNEMEXProviderManager.GetGlobal().GetRecordProvider().GetLapTimes(car_idx);
    while (enumerator.MoveNext() && y < (Screen.height - dy)) {
      var lap_time = enumerator.Current;
      label(String.Format("Lap {0}", lap_time.lap_num), String.Format("{0:F3}", lap_time.time));
    }
  }

  /// <summary>
  /// Static panel toggles shared by all instances, edited from the top bar in do_onGUI.
  /// </summary>
  private static bool m_show_ui;
  private static bool m_show_phys, m_show_soc, m_show_ai_diags, m_show_controls, m_show_rtd, m_show_laptimes;

  /// <summary>
  /// OnGUI handler hooked through the relayer. Only the focus car's instance draws, and key-down
  /// events return before any drawing.
  /// </summary>
  void do_onGUI() {
    if (DORNEMEXGameMaster.GetGlobal().GetFocusCar(VIEWPORT_IDX) != m_car_index) {
      return;
    }

    if ((Event.current.GetTypeForControl(0) == EventType.KeyDown)) {
      // keyboard input...
      handle_key();
      return;
    }

    // The closure's running x lays toggles left to right, each sized to its bold label plus 10
    // pixels. The bold font is set on the skin's toggle style object itself, so it applies to
    // every toggle drawn with that skin.
    Func<bool, string, bool> ui_button_lbl;
    {
      var style = GUI.skin.toggle;
      style.fontStyle = FontStyle.Bold;
      float x = 0.0f;
      ui_button_lbl = (val, name) => {
        var wid = style.CalcSize(new GUIContent(name)).x + 10;
        var res = GUI.Toggle(new Rect(x, 0, wid, 20), val, name);
        x += wid;
        return res;
      };
    }

    {
      // tiny top-left ui!
      GUI.color = new Color(0, 0, 0, 0.8f);
      GUI.DrawTexture(new Rect(0, 0, Screen.width, 20), m_white_tex);
      GUI.color = Color.white;
      m_show_ui = ui_button_lbl(m_show_ui, "UI");
      m_show_phys = ui_button_lbl(m_show_phys, "Phys");
      m_show_controls = ui_button_lbl(m_show_controls, "Controls");
      m_show_ai_diags = ui_button_lbl(m_show_ai_diags, "AI-MSG");
      m_show_soc = ui_button_lbl(m_show_soc, "AI-Social");
      m_enable_buttons = ui_button_lbl(m_enable_buttons, "AI-Buttons");
      m_show_gizmos = ui_button_lbl(m_show_gizmos, "AI-Gizmos");
      m_show_centerline = ui_button_lbl(m_show_centerline, "Centerline");
      m_show_rtd = ui_button_lbl(m_show_rtd, "RaceTrackData");
      m_show_laptimes = ui_button_lbl(m_show_laptimes, "Laptimes");
    }
    // The top bar is drawn before this check, so the UI toggle stays reachable while all other
    // panels are hidden.
    if (!m_show_ui) { return; }

    // Drawn before diagnostics are fetched, so this panel still appears when the diagnostics are
    // invalid.
    if (m_show_rtd) {
      draw_racetrackdata_config();
    }

    // Fetched fresh on each OnGUI call. If invalid, every later panel and the command buttons are
    // skipped; the two AI-only panels also need the car to look AI-driven.
    AIDebug.Diags aid = new AIDebug.Diags {};
    aid.pit_strat_message = "";
    PhysDLL.AIGetDiags(out aid, m_car_index);
    if (!aid.IsValid()) { return; }
    if (aid.IsApparentlyAI()) {
      if (m_show_ai_diags) { draw_ai_diagnostics(ref aid); }
      if (m_show_soc) { draw_soc(ref aid); }
    }
    if (m_show_controls) { draw_controls(m_car_index, ref aid); }
    if (m_show_phys) { draw_phys_wheels(ref aid); }
    if (m_show_gizmos) { draw_gizmo_options(); }
    if (m_show_laptimes) { draw_laptimes(m_car_index); }
    draw_buttons();
  }

  /// <summary>
  /// NotifyFrameStart runs for every enabled instance before the focus check, so each gizmo drawer
  /// starts its frame even when its car draws nothing.
  /// </summary>
  void Update() {
    if (!m_enabled) { return; }
    m_gz.NotifyFrameStart();

    var gm = DORNEMEXGameMaster.GetGlobal();
    if (gm.GetFocusCar(VIEWPORT_IDX) != m_car_index) { return; }

    if (m_show_gizmos) {
      // Update fetches its own copy of the diagnostics for the world gizmos, separate from the
      // copy do_onGUI uses.
      var aid = new AIDebug.Diags {};
      aid.pit_strat_message = "";
      PhysDLL.AIGetDiags(out aid, m_car_index);
      draw_target_gizmos(ref aid);
    }
    if (m_show_centerline) { draw_centerline(); }
    if (should_show_draft_diags()) { draw_draft_diags(); }
  }

  private static bool should_show_draft_diags() {
    return false;
  }

  private static bool is_only_enabled_for_player_cars() {
    return false;
  }

  /// <summary>
  /// Idempotent enable: it creates the texture, gizmo drawer and registrations once, then resets
  /// the shared static toggles, showing the UI and hiding AI messages. Every wheel-force gizmo
  /// starts switched on.
  /// </summary>
  public void BecomeEnabled() {
    if (m_enabled) { return; }
    if (is_only_enabled_for_player_cars() && !DORNEMEXGameMaster.GetGlobal().IsPlayerCar(m_car_index)) { return; }

    make_white_tex();
    m_enabled = true;

    // Gizmos are created under the car's parent transform.
    m_gz = new DORNEMEXGizmos(transform.parent);

    // Registering with the replay controller makes it feed recording and playback ticks into
    // m_last_tick and m_max_tick.
    DORNEMEXReplayController.GetGlobal().StatusListener += notify_replay_status;
    DORNEMEXReplayController.GetGlobal().Register(this);

    var mrr = MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance;
    mrr.e_OnGUI += do_onGUI;

    m_show_ui = true;
    m_show_ai_diags = false;

    m_gizmo_show_wheel_forces = new bool[PhysType.LCarPacket.MAX_WHEELS];
    for (int i = 0; i < m_gizmo_show_wheel_forces.Length; ++i) { m_gizmo_show_wheel_forces[i] = true; }
  }

  /// <summary>
  /// Runs on the relayer's late-start event, after the provider manager can answer whether AI
  /// diagnostics are wanted.
  /// </summary>
  private void do_late_start() {
    var pm = DORNEMEXProviderManager.GetGlobal();
    if (pm.ShouldEnableAIDiagnostics()) {
      BecomeEnabled();
    }
  }

  /// <summary>
  /// Must be called with the car's index; until then m_car_index is 0 and this instance reads car
  /// 0's data.
  /// </summary>
  public void Initialize(int car_idx) {
    m_car_index = car_idx;
  }

  /// <summary>
  /// Enabling is deferred to the late-start event instead of happening here.
  /// </summary>
  void Awake() {
    var mrr = MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance;
    mrr.e_OnLateStart += do_late_start;
  }
}
