/*
 * Switches the garage scene between the driver select, championship, character creator and paint
 * kit camera setups, with one handler object per mode. SetMode is a coroutine: it leaves the
 * current handler synchronously and then yields the new handler's Enter. Init must run first,
 * since it creates the handlers and stores the render textures and post effect profiles they
 * share. The character creator and paint kit handlers reparent the main camera and change its
 * field of view. They keep the old parent and field of view so that Leave can put them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DORNEMEX;
using DORNEMEX.UI;
using DORNEMEX.UI.Screens;

public class UICar_UIGarageCoordinator {
    /// <summary>
    /// Assets passed to Init and handed to every handler's Enter and Leave, which set the main
    /// camera's render target and post effects from them.
    /// </summary>
    public class Resources {
        public PostFXProfile basic_garage_profile;
        public PostFXProfile character_creator_garage_profile;
        public RenderTexture garage_full_screen_texture;
        public RenderTexture garage_driver_selection_texture;
    }

    Resources m_resources;
    /// <summary>
    /// Active handler, or null when no mode is active; its reference is compared against the
    /// requested handler in SetMode.
    /// </summary>
    ModeHandler m_mode;

    DriverSelectionMode m_driver_selection_mode;
    ChampionshipMode m_championship_mode;
    CharacterCreatorMode m_character_creator_mode;
    PaintkitMode m_paintkit_mode;

    /// <summary>
    /// Does nothing when the camera has no DORNEMEXCamera component. p is only dereferenced once that
    /// component is found.
    /// </summary>
    static void set_postfx_profile(Camera camera, PostFXProfile p) {
        DORNEMEXCamera cam;
        if (camera.TryGetComponent<DORNEMEXCamera>(out cam))
            cam.SetPostFXSettings(p.settings);
    }

    /// <summary>
    /// Clears the active mode without calling its Leave, and creates a fresh handler instance for
    /// each mode.
    /// </summary>
    public void Init(Resources r) {
        m_resources = r;
        m_mode = null;
        m_driver_selection_mode = new DriverSelectionMode();
        m_championship_mode = new ChampionshipMode();
        m_character_creator_mode = new CharacterCreatorMode();
        m_paintkit_mode = new PaintkitMode();
    }

    public UICarCameraMode GetMode() {
        if (m_mode != null)
            return m_mode.GetMode();

        return UICarCameraMode.NONE;
    }


    /// <summary>
    /// Maps to a null handler, so this only leaves the current mode.
    /// </summary>
    public IEnumerator LeaveMode() {
        return SetMode(UICarCameraMode.NONE);
    }

    /// <summary>
    /// Turns the garage on and lets the caller pick the lighting, then disables the camera
    /// animator. It then points the main camera at the full screen texture with a 40 degree field
    /// of view.
    /// </summary>
    static IEnumerator enter_character_creator_or_paintkit_mode(Resources r, System.Action<UIGarageScene> lighting_efx_configuration_op) {
        var g = UIGarage.GetGarageUIScript();
        g.ToggleGarage(true);

        lighting_efx_configuration_op(g);

        g.EnableGarageCameraAnimator(false);
        var c = g.GetMainCamera();
        c.targetTexture = r.garage_full_screen_texture;
        c.fieldOfView = 40f;
        yield break;
    }

    /// <summary>
    /// Reverses the shared entry: it restores the camera's parent and field of view, re-enables the
    /// animator, and renders to the driver selection texture again. It then turns the garage off
    /// and switches back to paint kit lighting.
    /// </summary>
    static void leave_character_creator_or_paintkit_mode(Resources r, Transform original_cam_xform, float original_fov) {
        var g = UIGarage.GetGarageUIScript();
        var cam = g.GetMainCamera();
        cam.gameObject.transform.parent = original_cam_xform;
        cam.fieldOfView = original_fov;
        g.EnableGarageCameraAnimator(true);
        cam.targetTexture = r.garage_driver_selection_texture;
        g.ToggleGarage(false);
        g.SwitchToPaintKitLightingAndEffects();
    }


    interface ModeHandler {
        IEnumerator Enter(Resources r);
        void Leave(Resources r);
        UICarCameraMode GetMode();
    }

    #region CharacterCreatorMode + PaintkitMode
    class PaintkitMode : ModeHandler {
        public UICarCameraMode GetMode() {
            return UICarCameraMode.PAINTKIT;
        }
        public IEnumerator Enter(Resources r) {
            // The field of view is read before the shared entry runs, because that step overwrites
            // it with 40.
            m_garage_cam_original_fov = UIGarage.GetGarageUIScript().GetMainCamera().fieldOfView;
            yield return enter_character_creator_or_paintkit_mode(r, (g) => g.SwitchToPaintKitLightingAndEffects());
            var g = UIGarage.GetGarageUIScript();
            var c = g.GetMainCamera();
            g.SetupReflectionCamera(c);
            // The parent captured here and the field of view captured before entry are handed
            // back to Leave, which restores them.
            m_garage_cams_original_parent = c.gameObject.transform.parent;
            g.PaintKitAttachCamera(c.gameObject.transform);
            c.gameObject.transform.localEulerAngles = Vector3.zero;
            // Puts the camera 0.85 units to the left of its new parent with no rotation; the
            // character creator uses 0.25.
            c.gameObject.transform.localPosition = new Vector3(-0.85f, 0, 0);
            set_postfx_profile(c, r.basic_garage_profile);
        }
        Transform m_garage_cams_original_parent;
        float m_garage_cam_original_fov;
        public void Leave(Resources r) {
            leave_character_creator_or_paintkit_mode(r, m_garage_cams_original_parent, m_garage_cam_original_fov);
        }
    }
    
    class CharacterCreatorMode : ModeHandler {
        public UICarCameraMode GetMode() {
            return UICarCameraMode.CHARACTER_CREATOR;
        }
        public IEnumerator Enter(Resources r) {
            // Read before the shared entry sets the field of view to 40, so Leave can restore the
            // earlier value.
            m_garage_cam_original_fov = UIGarage.GetGarageUIScript().GetMainCamera().fieldOfView;
            yield return enter_character_creator_or_paintkit_mode(r, (g) => g.SwitchToCharacterCreatorLightingAndEffects());
            var g = UIGarage.GetGarageUIScript();
            var c = g.GetMainCamera();
            // Saved before CharacterCreatorAttachCamera reparents the camera, so Leave can hand it
            // back.
            m_garage_cams_original_parent = c.gameObject.transform.parent;
            g.CharacterCreatorAttachCamera(c.gameObject.transform);
            c.gameObject.transform.localEulerAngles = Vector3.zero;
            c.gameObject.transform.localPosition = new Vector3(-0.25f, 0, 0);
            set_postfx_profile(c, r.character_creator_garage_profile);
        }
        Transform m_garage_cams_original_parent;
        float m_garage_cam_original_fov;
        public void Leave(Resources r) {
            leave_character_creator_or_paintkit_mode(r, m_garage_cams_original_parent, m_garage_cam_original_fov);
        }
    }
    #endregion

    class ChampionshipMode : ModeHandler {
        public UICarCameraMode GetMode() {
            return UICarCameraMode.CHAMPIONSHIP;
        }
        public IEnumerator Enter(Resources r) {
            var g = UIGarage.GetGarageUIScript();
            g.ToggleGarage(true);
            g.SwitchToChampionshipAnim();
            var c = g.GetMainCamera();
            c.targetTexture = r.garage_full_screen_texture;
            set_postfx_profile(c, r.basic_garage_profile);
            yield break;
        }
        /// <summary>
        /// Only the render target and garage visibility are restored; the animation and post effect
        /// profile set in Enter are left as they are.
        /// </summary>
        public void Leave(Resources r) {
            var g = UIGarage.GetGarageUIScript();
            var cam = g.GetMainCamera();
            cam.targetTexture = r.garage_driver_selection_texture;
            g.ToggleGarage(false);
        }
    }

    class DriverSelectionMode : ModeHandler {
        public UICarCameraMode GetMode() {
            return UICarCameraMode.DRIVERSELECT;
        }
        public IEnumerator Enter(Resources r) {
            var g = UIGarage.GetGarageUIScript();
            g.ToggleGarage(true);
            var c = g.GetMainCamera();
            c.targetTexture = r.garage_driver_selection_texture;
            g.SwitchToPaintKitLightingAndEffects();
            g.SwitchToCarChooserAnim();
            g.SetupReflectionCamera(c);
            set_postfx_profile(c, r.basic_garage_profile);
            yield break;
        }
        /// <summary>
        /// Only turns the garage off; the render target, lighting and animation set in Enter are
        /// left in place.
        /// </summary>
        public void Leave(Resources r) {
            var g = UIGarage.GetGarageUIScript();
            g.ToggleGarage(false);
        }
    }

    /// <summary>
    /// NONE and any unlisted value both give null, so passing them to SetMode just leaves the
    /// current mode.
    /// </summary>
    ModeHandler get_handler_for_mode(UICarCameraMode m) {
        switch (m) {
            case UICarCameraMode.NONE:
                return null;
            case UICarCameraMode.CHARACTER_CREATOR:
                return m_character_creator_mode;
            case UICarCameraMode.PAINTKIT:
                return m_paintkit_mode;
            case UICarCameraMode.CHAMPIONSHIP:
                return m_championship_mode;
            case UICarCameraMode.DRIVERSELECT:
                return m_driver_selection_mode;
            default:
                return null;
        }
    }

    public IEnumerator SetMode(UICarCameraMode cm) {
        ModeHandler handler = get_handler_for_mode(cm);
        // Each mode has a single handler instance, so asking for the active mode again, or for
        // NONE when nothing is active, does nothing.
        if (handler == m_mode)
            yield break;

        if (m_mode != null)
            m_mode.Leave(m_resources);

        // The new handler is stored before its Enter is yielded, so GetMode already reports the
        // new mode while entry is still running.
        m_mode = handler;
        if (m_mode != null)
            yield return m_mode.Enter(m_resources);
    }

    /// <summary>
    /// Forwards the garage script's fade coroutine so that callers can yield on it.
    /// </summary>
    public IEnumerator FadeCareerCarCamera(bool b) {
        yield return UIGarage.GetGarageUIScript().FadeGarageCamera(b);
    }
}
