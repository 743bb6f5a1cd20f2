using System;
using UnityEngine;

namespace DORNEMEX {
  /// <summary>
  /// Rebuilds all 19 bone matrices each update from the physics packet, so the skinning shader
  /// bends the car to its wheels and body; SetAnimation uploads them unchanged.
  /// </summary>
  public class SkeletalSuspensionAnimator : CarAnimator {
    [Serializable]
    public class Data {
      public Vector3[] bonePositions;
    };

    static readonly int CAR_BONES_ID = Shader.PropertyToID("_CarBones");

    Vector3[] m_bone_positions;
    Matrix4x4[] m_bones;

    public SkeletalSuspensionAnimator() {
      // Init accepts only rest-pose arrays of this same length. Identity starts mean an upload
      // before the first update shows the rest pose.
      m_bones = new Matrix4x4[19];
      for(int i = 0; i < m_bones.Length; ++i) {
        m_bones[i] = Matrix4x4.identity;
      }
    }

    bool CarAnimator.Init(CarAnimatorData anim_data) {
      // Type check and data check
      if(anim_data.type != CarAnimatorType.SkeletalSuspension) {
        return false;
      }
      Data d = anim_data.skeletalSuspensionData;
      if(d == null) {
        return false;
      }
      // Verify that we have all the bone positions that we need
      if(d.bonePositions == null) {
        return false;
      }
      if(d.bonePositions.Length != m_bones.Length) {
        return false;
      }
      // Copy bone positions over
      m_bone_positions = d.bonePositions;
      return true;
    }

    CarAnimator CarAnimator.Clone() {
      // Clones share the same rest-position array but get fresh identity bones, so a clone needs
      // no Init and carries no pose.
      return new SkeletalSuspensionAnimator() {
        m_bone_positions = m_bone_positions
      };
    }

    // Takes a transform for the bone that gives the local space position/rotation/scale inside
    // that bone's rest-pose space, and converts it into a matrix for the model's local space, 
    // assuming that the bone rest pose was the local-space coordinates in the model local space.
    static Matrix4x4 bone_xform_to_model_xform(Matrix4x4 xform, Vector3 bone_pos) {
      // The shift makes bone_pos a fixed point of the linear part, so xform pivots about the bone,
      // not the origin. Any translation already in xform then moves the pivot. For example, a
      // 90-degree turn about Z with bone_pos (1,0,0) gives displace (1,-1,0).
      Vector3 displace = bone_pos - xform.MultiplyVector(bone_pos);
      xform[0, 3] += displace.x;
      xform[1, 3] += displace.y;
      xform[2, 3] += displace.z;

      return xform;
    }

    void CarAnimator.UpdateAnimation(PhysType.LCarPacket cp, float dt) {
      Vector3 model_f_pos = cp.model_f.pos.Convert();
      // With this inverse rotation, model_xform computes inverse(R) * (p - pos), taking
      // physics-space points into the car's model space.
      Quaternion model_f_rot = Quaternion.Inverse(cp.model_f.q.Convert());

      // Convert model space info into bone-pose space to match the bind pose
      Matrix4x4 model_xform = Matrix4x4.TRS(model_f_rot * -model_f_pos, model_f_rot, Vector3.one);
      Vector3 wheel_lf_pos = cp.wheel_lf.f.pos.Convert();
      Vector3 wheel_rf_pos = cp.wheel_rf.f.pos.Convert();
      Vector3 wheel_lr_pos = cp.wheel_lr.f.pos.Convert();
      Vector3 wheel_rr_pos = cp.wheel_rr.f.pos.Convert();

      Quaternion wheel_lf_rot = cp.wheel_lf.f.q.Convert();
      Quaternion wheel_rf_rot = cp.wheel_rf.f.q.Convert();

      // Move wheel input into bone coordinates
      Vector3 wheel_lf_in_bone_model = model_xform.MultiplyPoint3x4(wheel_lf_pos);
      Vector3 wheel_rf_in_bone_model = model_xform.MultiplyPoint3x4(wheel_rf_pos);
      Vector3 wheel_rr_in_bone_model = model_xform.MultiplyPoint3x4(wheel_rr_pos);

      // CockpitAdjust in bone model coords
      Vector3 cockpit_adjust = m_bone_positions[2];

      // Compute interpolated rear wheel position in bone model coords
      Vector3 wheel_r_pos = 0.5f * (wheel_lr_pos + wheel_rr_pos);
      // Averaging before the transform gives the same point as averaging after, since model_xform
      // is affine.
      Vector3 wheel_r_in_bone_model = model_xform.MultiplyPoint3x4(wheel_r_pos);

      // Our base bone ("Global") will stay in the identity position
      m_bones[0] = Matrix4x4.identity;

      // *********************
      //        CHASSIS
      // *********************
      {
        // Get position/rotation of chassis bone
        Vector3 PChassisCockpit = m_bone_positions[1];

        // Rotate chassis to match chassis to r_wheel
        Vector3 v_CockpitCockpitAdjust = cockpit_adjust - PChassisCockpit;
        // Precondition: bone positions 1 and 2 must differ, and the rear midpoint must not sit on
        // bone 1. Otherwise these divisions give NaN.
        float l_CockpitCockpitAdjust = v_CockpitCockpitAdjust.magnitude;
        v_CockpitCockpitAdjust /= l_CockpitCockpitAdjust;
        Vector3 v_CockpitRWheel = wheel_r_in_bone_model - PChassisCockpit;
        float l_CockpitRWheel = v_CockpitRWheel.magnitude;
        v_CockpitRWheel /= l_CockpitRWheel;
        float dot = Vector3.Dot(v_CockpitRWheel, v_CockpitCockpitAdjust);
        // The y comparison picks the turn direction about X. Max keeps rounding from pushing 1 -
        // dot*dot below zero, where Sqrt would give NaN.
        float sin = (v_CockpitRWheel.y > v_CockpitCockpitAdjust.y ? 1.0f : -1.0f) *
          Mathf.Sqrt(Mathf.Max(1.0f - (dot * dot), 0.0f));
        Matrix4x4 bone_cockpit = default;
        bone_cockpit[0, 0] = 1.0f;
        bone_cockpit[1, 1] = dot;
        bone_cockpit[2, 1] = sin;
        bone_cockpit[1, 2] = -sin;
        bone_cockpit[2, 2] = dot;
        bone_cockpit[3, 3] = 1.0f;
        // Adjust X position by length ratio to bring cockpit_adjust to match r_wheel
        float ratio = l_CockpitRWheel / l_CockpitCockpitAdjust;
        bone_cockpit[1, 2] *= ratio;
        bone_cockpit[2, 2] *= ratio;

        m_bones[1] = bone_xform_to_model_xform(bone_cockpit, PChassisCockpit);
      }

      // *********************
      //         SPOILER
      // *********************
      Matrix4x4 bone_spoiler;
      {
        // bone_spoiler keeps no pivot shift, as the helper works on a copy; the front wheel points
        // below follow the pivot-shifted bone 2 instead.
        bone_spoiler = default;

        // Project rear wheel into plane of spoiler bone
        Vector3 r_wheel_proj = wheel_rr_in_bone_model - wheel_r_in_bone_model;
        // Dropping z makes this a turn about Z. If the right wheel sits on the midpoint in XY,
        // normalized yields zero and the X and Y axes collapse.
        r_wheel_proj.z = 0.0f;
        Vector3 normal = r_wheel_proj.normalized;

        float nx = normal.x;
        float ny = normal.y;
        bone_spoiler[0, 0] = nx;
        bone_spoiler[1, 0] = ny;
        bone_spoiler[0, 1] = -ny;
        bone_spoiler[1, 1] = nx;
        bone_spoiler[2, 2] = 1.0f;
        bone_spoiler[3, 3] = 1.0f;

        // With the pivot fixed at cockpit_adjust, this translation lands cockpit_adjust on the
        // rear-wheel midpoint.
        Vector3 displace = wheel_r_in_bone_model - cockpit_adjust;
        bone_spoiler[0, 3] = displace.x;
        bone_spoiler[1, 3] = displace.y;
        bone_spoiler[2, 3] = displace.z;

        m_bones[2] = bone_xform_to_model_xform(bone_spoiler, cockpit_adjust);
      }

      // *********************
      //        SUSPENSION
      // *********************
      Vector3 p_wheel_in_lr;
      Vector3 p_wheel_in_rr;
      float d_lf;
      float d_rf;
      {
        // Get positions for interpolation
        Vector3 p_wheel_in_lf = m_bone_positions[5];
        Vector3 p_wheel_in_rf = m_bone_positions[10];
        p_wheel_in_lr = m_bone_positions[3];
        p_wheel_in_rr = m_bone_positions[8];

        // Filter wheel values to only looks at y delta
        d_lf = wheel_lf_in_bone_model.y - p_wheel_in_lr.y;
        d_rf = wheel_rf_in_bone_model.y - p_wheel_in_rr.y;

        Vector3 rest_p_wheel_in_lf = p_wheel_in_lf;
        Vector3 rest_p_wheel_in_rf = p_wheel_in_rf;

        rest_p_wheel_in_lf.y += d_lf;
        rest_p_wheel_in_rf.y += d_rf;

        Vector3 p_subframe_in_lf = m_bone_positions[7];
        Vector3 p_subframe_in_rf = m_bone_positions[12];

        // The subframe follows 55% of the vertical travel: a d_lf of 0.1 raises it by 0.055.
        Vector3 l_bone = 0.55f * (rest_p_wheel_in_lf - p_wheel_in_lf);
        Vector3 r_bone = 0.55f * (rest_p_wheel_in_rf - p_wheel_in_rf);

        Vector3 pose_p_subframe_in_lf = p_subframe_in_lf + l_bone;
        Vector3 pose_p_subframe_in_rf = p_subframe_in_rf + r_bone;

        // Don't need suspension anim for SubframeClamp or LowerArm
        m_bones[4] = Matrix4x4.identity;
        m_bones[9] = Matrix4x4.identity;

        // SubframeClamp
        m_bones[5] = Matrix4x4.identity;
        m_bones[5][1, 3] = d_lf;
        // LowerArm
        m_bones[10] = Matrix4x4.identity;
        m_bones[10][1, 3] = d_rf;

        // Subframe
        Vector3 subframe_displace_lf = pose_p_subframe_in_lf - p_subframe_in_lf;
        m_bones[7] = Matrix4x4.identity;
        m_bones[7].SetColumn(3, new Vector4(subframe_displace_lf.x, subframe_displace_lf.y, subframe_displace_lf.z, 1.0f));

        Vector3 subframe_displace_rf = pose_p_subframe_in_rf - p_subframe_in_rf;
        m_bones[12] = Matrix4x4.identity;
        m_bones[12].SetColumn(3, new Vector4(subframe_displace_rf.x, subframe_displace_rf.y, subframe_displace_rf.z, 1.0f));


        // Set lower arm rotations
        // Left lower arm
        Vector3 p_lower_arm_lf = m_bone_positions[6];
        // Rotate lower arm to match subframe
        Vector3 v_lower_arm_subframe = p_subframe_in_lf - p_lower_arm_lf;
        // The arm turns about Z by the angle between its rest and posed directions to the
        // subframe, measured in the XY plane.
        Vector3 pose_v_lower_arm_subframe = pose_p_subframe_in_lf - p_lower_arm_lf;

        v_lower_arm_subframe.z = 0.0f;
        pose_v_lower_arm_subframe.z = 0.0f;

        Vector3 norm_v_lower_arm_subframe = v_lower_arm_subframe.normalized;
        Vector3 norm_pose_v_lower_arm_subframe = pose_v_lower_arm_subframe.normalized;

        float ldot = Vector3.Dot(norm_v_lower_arm_subframe, norm_pose_v_lower_arm_subframe);
        // Since we have all of the other bones at the same X,
        // we can make sure we match the length of the bone by using
        // the X coordinates, and then finding the correct y sign.
        float lsin = (norm_v_lower_arm_subframe.x < norm_pose_v_lower_arm_subframe.x ? 1.0f : -1.0f) *
          Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - (ldot * ldot)));

        Matrix4x4 bone_lower_arm_lf = default;
        bone_lower_arm_lf[0, 0] = ldot;
        bone_lower_arm_lf[1, 0] = lsin;
        bone_lower_arm_lf[0, 1] = -lsin;
        bone_lower_arm_lf[1, 1] = ldot;
        bone_lower_arm_lf[2, 2] = 1.0f;
        bone_lower_arm_lf[3, 3] = 1.0f;

        m_bones[6] = bone_xform_to_model_xform(bone_lower_arm_lf, p_lower_arm_lf);

        // Right lower arm
        Vector3 p_lower_arm_rf = m_bone_positions[11];
        // Rotate lower arm to match subframe
        Vector3 v_lower_arm_subframe_rf = p_subframe_in_rf - p_lower_arm_rf;
        Vector3 pose_v_lower_arm_subframe_rf = pose_p_subframe_in_rf - p_lower_arm_rf;

        v_lower_arm_subframe_rf.z = 0.0f;
        pose_v_lower_arm_subframe_rf.z = 0.0f;

        Vector3 norm_v_lower_arm_subframe_rf = v_lower_arm_subframe_rf.normalized;
        Vector3 norm_pose_v_lower_arm_subframe_rf = pose_v_lower_arm_subframe_rf.normalized;

        float rdot = Vector3.Dot(norm_v_lower_arm_subframe_rf, norm_pose_v_lower_arm_subframe_rf);
        float rsin = (norm_v_lower_arm_subframe_rf.x < norm_pose_v_lower_arm_subframe_rf.x ? 1.0f : -1.0f) *
          Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - (rdot * rdot)));
        Matrix4x4 bone_lower_arm_rf = default;
        bone_lower_arm_rf[0, 0] = rdot;
        bone_lower_arm_rf[1, 0] = rsin;
        bone_lower_arm_rf[0, 1] = -rsin;
        bone_lower_arm_rf[1, 1] = rdot;
        bone_lower_arm_rf[2, 2] = 1.0f;
        bone_lower_arm_rf[3, 3] = 1.0f;

        m_bones[11] = bone_xform_to_model_xform(bone_lower_arm_rf, p_lower_arm_rf);
      }

      // *********************
      //          WHEELS
      // *********************
      {
        // model_f_rot takes the wheel's right axis into car space. Zeroing y below keeps only yaw,
        // so the wheel bones ignore wheel pitch and roll.
        Vector3 right_car_space = model_f_rot * wheel_lf_rot * Vector3.right;
        // Create a target x for the new space
        Vector3 x_lr = right_car_space;
        // Squash x to the xz plane and normalize
        x_lr.y = 0.0f;
        x_lr.Normalize();

        // This is x turned 90 degrees about Y, which keeps the basis orthonormal: x (1,0,0) gives
        // z (0,0,1).
        Vector3 zmrr = new Vector3(-x_lr.z, 0.0f, x_lr.x);

        Matrix4x4 bone_wheel_lr = default;
        bone_wheel_lr.SetColumn(0, x_lr);
        bone_wheel_lr[1, 1] = 1.0f; // Leave Y the same
        bone_wheel_lr.SetColumn(2, zmrr);
        bone_wheel_lr[1, 3] = d_lf; // Make sure it's still flush to the bottom
        bone_wheel_lr[3, 3] = 1.0f;

        m_bones[3] = bone_xform_to_model_xform(bone_wheel_lr, p_wheel_in_lr);

        // Same construction, built from the negated right axis of the other front wheel.
        Vector3 left_car_space = model_f_rot * wheel_rf_rot * -Vector3.right;
        left_car_space.y = 0.0f;
        left_car_space.Normalize();

        Vector3 zml = new Vector3(-left_car_space.z, 0.0f, left_car_space.x);

        Matrix4x4 bone_wheel_rr = default;
        bone_wheel_rr.SetColumn(0, left_car_space);
        bone_wheel_rr[1, 1] = 1.0f;
        bone_wheel_rr.SetColumn(2, zml);
        bone_wheel_rr[1, 3] = d_rf;
        bone_wheel_rr[3, 3] = 1.0f;

        m_bones[8] = bone_xform_to_model_xform(bone_wheel_rr, p_wheel_in_rr);
      }

      // ***** Front ******

      Vector3 p_shoulder_lf = m_bone_positions[14];
      Vector3 p_shoulder_rf = m_bone_positions[17];
      Vector3 p_wheellf = m_bone_positions[15];
      Vector3 p_wheelrf = m_bone_positions[18];

      // Move the front wheel points along with the spoiler
      Vector3 p_wheellf_moved = m_bones[2].MultiplyPoint3x4(p_wheellf);
      Vector3 p_wheelrf_moved = m_bones[2].MultiplyPoint3x4(p_wheelrf);

      // Each shoulder shifts by the same amount its wheel point moved under the spoiler matrix,
      // which gives its support position.
      Vector3 d_shoulder_lf = p_wheellf_moved - p_wheellf;
      Vector3 d_shoulder_rf = p_wheelrf_moved - p_wheelrf;

      Vector3 p_support_lf = p_shoulder_lf + d_shoulder_lf;
      Vector3 p_support_rf = p_shoulder_rf + d_shoulder_rf;

      // Bones 15 and 18 never move; bones 14 and 17 take pure translations.
      m_bones[15] = Matrix4x4.identity;
      m_bones[18] = Matrix4x4.identity;

      Vector3 disp_support_lf = p_support_lf - p_shoulder_lf;
      Matrix4x4 bone_support_lf = Matrix4x4.identity;
      bone_support_lf.SetColumn(3, new Vector4(disp_support_lf.x, disp_support_lf.y, disp_support_lf.z, 1.0f));
      int support_lf_id = 14;
      m_bones[support_lf_id] = bone_support_lf;

      Vector3 disp_support_rf = p_support_rf - p_shoulder_rf;
      Matrix4x4 bone_support_rf = Matrix4x4.identity;
      bone_support_rf.SetColumn(3, new Vector4(disp_support_rf.x, disp_support_rf.y, disp_support_rf.z, 1.0f));
      int support_rf_id = 17;
      m_bones[support_rf_id] = bone_support_rf;

      Vector3 p_center_lf = m_bone_positions[13];

      // The center bones turn about X toward the moved shoulder, with the angle measured in the YZ
      // plane. The sine sign is the reverse of the chassis test: a rising z gives a negative sine.
      Vector3 v_center_lf = p_shoulder_lf - p_center_lf;
      Vector3 v_center_lf_rot = p_support_lf - p_center_lf;
      v_center_lf.x = 0.0f;
      v_center_lf_rot.x = 0.0f;

      Vector3 n_center_lf = v_center_lf.normalized;
      Vector3 n_center_lf_rot = v_center_lf_rot.normalized;

      float cldot = Vector3.Dot(n_center_lf, n_center_lf_rot);
      float clsin = (n_center_lf.z < n_center_lf_rot.z ? -1.0f : 1.0f) *
        Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - (cldot * cldot)));
      Matrix4x4 bone_center_lf = default;
      bone_center_lf[0, 0] = 1.0f;
      bone_center_lf[1, 1] = cldot;
      bone_center_lf[2, 1] = clsin;
      bone_center_lf[1, 2] = -clsin;
      bone_center_lf[2, 2] = cldot;
      bone_center_lf[3, 3] = 1.0f;

      m_bones[13] = bone_xform_to_model_xform(bone_center_lf, p_center_lf);

      Vector3 p_center_rf = m_bone_positions[16];

      Vector3 v_center_rf = p_shoulder_rf - p_center_rf;
      Vector3 v_center_rf_rot = p_support_rf - p_center_rf;
      v_center_rf.x = 0.0f;
      v_center_rf_rot.x = 0.0f;

      Vector3 n_center_rf = v_center_rf.normalized;
      Vector3 n_center_rf_rot = v_center_rf_rot.normalized;

      float crdot = Vector3.Dot(n_center_rf, n_center_rf_rot);
      float crsin = (n_center_rf.z < n_center_rf_rot.z ? -1.0f : 1.0f) *
        Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - (crdot * crdot)));
      Matrix4x4 bone_center_rf = default;
      bone_center_rf[0, 0] = 1.0f;
      bone_center_rf[1, 1] = crdot;
      bone_center_rf[2, 1] = crsin;
      bone_center_rf[1, 2] = -crsin;
      bone_center_rf[2, 2] = crdot;
      bone_center_rf[3, 3] = 1.0f;

      m_bones[16] = bone_xform_to_model_xform(bone_center_rf, p_center_rf);
    }

    void CarAnimator.SetAnimation(MaterialPropertyBlock mpb) {
      // set the values in the mat prop block
      mpb.SetMatrixArray(CAR_BONES_ID, m_bones);
    }
  }

}
