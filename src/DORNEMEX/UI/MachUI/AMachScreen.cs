/*
 * Base behaviour for UI screens that the window manager drives through IMachScreen. Awake hides
 * the screen by setting its CanvasGroup alpha to 0, and Start registers it with
 * MachUIWindowManager and resets its size and scale. Init creates the animation system and the
 * message registry, then registers the four transition actions under names that handlers invoke
 * through DoAction. After that, Update ticks the animations each frame. Every Has/Do/GetValue and
 * SkipAnimation call forwards to objects created in Init, so Init must run before them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.MachUI
{
    // All MachScreens should extend this class.
    public abstract class AMachScreen : MonoBehaviour, IMachScreen
    {
        /// <summary>
        /// This stays null until Init, and Update ticks it only when it is non-null.
        /// </summary>
        protected DORNEMEXAnimationSystem m_anim_system;
        /// <summary>
        /// Maps action names to handlers. It is created in Init, so every forwarding interface
        /// method depends on Init having run.
        /// </summary>
        protected MessageHandlerRegistry m_msg_handler_registry;

        /// <summary>
        /// Its alpha is the screen's visibility: 0 from Awake until a transition on or show_screen
        /// sets it to 1.
        /// </summary>
        private CanvasGroup m_canvas_group;

        // If this value is set, then return it whenever IsPopup() is called. Otherwise, use the value in m_is_popup.
        private bool? m_popup_override;

        /// <summary>
        /// Set through SetSkipTransitionOff. When true, both transition-off variants skip their
        /// animations but still kill all animations.
        /// </summary>
        private bool m_skip_transition_off = false;

        [SerializeField]
        protected bool m_is_popup = false;

        [SerializeField]
        protected bool m_is_silent = false;

        /// <summary>
        /// Alpha is set to 1 first, so the screen is visible while the "ScreenTransitionOn"
        /// animation and the subclass's mach_transition_on run side by side. The method yields
        /// until both have finished.
        /// </summary>
        private IEnumerator transition_on()
        {
            m_canvas_group.alpha = 1f;

            var e = new List<IEnumerator>();
            e.Add(AnimationHelper.MaybePlayAnimation(m_anim_system, this, "ScreenTransitionOn"));
            e.Add(mach_transition_on());
            yield return ParallelCoroutine.StartCoroutine(e);
        }

        private IEnumerator transition_off()
        {
            if(!m_skip_transition_off)
            {
                var e = new List<IEnumerator>();
                e.Add(AnimationHelper.MaybePlayAnimation(m_anim_system, this, "ScreenTransitionOff"));
                e.Add(mach_transition_off());
                yield return ParallelCoroutine.StartCoroutine(e);
            }
            // This runs whether or not the animations were skipped, so nothing is left animating
            // after transition off.
            m_anim_system.KillAllAnimations();
        }

        private IEnumerator transition_on_alt()
        {
            m_canvas_group.alpha = 1f;

            var e = new List<IEnumerator>();
            // This differs from transition_on only in passing the "Alt" animation name, with the
            // regular name given to the helper as well.
            e.Add(AnimationHelper.MaybePlayAnimation(m_anim_system, this, "ScreenTransitionOnAlt", "ScreenTransitionOn"));
            e.Add(mach_transition_on());
            yield return ParallelCoroutine.StartCoroutine(e);
        }

        private IEnumerator transition_off_alt()
        {
            if(!m_skip_transition_off)
            {
                var e = new List<IEnumerator>();
                e.Add(AnimationHelper.MaybePlayAnimation(m_anim_system, this, "ScreenTransitionOffAlt", "ScreenTransitionOff"));
                e.Add(mach_transition_off());
                yield return ParallelCoroutine.StartCoroutine(e);
            }
            m_anim_system.KillAllAnimations();
        }

        // Subclasses should override these functions.
        protected virtual void mach_init() { }

        // Allow subclasses to add their own transition on/off animations 
        protected virtual IEnumerator mach_transition_on()
        {
            yield break;
        }

        protected virtual IEnumerator mach_transition_off()
        {
            yield break;
        }

        private void Awake()
        {
            m_canvas_group = this.GetComponent<CanvasGroup>();
            // A CanvasGroup is required on the same object; without one, GetComponent returns null
            // and this assignment throws.
            m_canvas_group.alpha = 0f;
        }

        private void Start()
        {
            // Registration happens in Start, so every object's Awake has already run, and this
            // screen has already hidden itself.
            MachUIWindowManager.RegisterScreen(this);
            update_canvas_res();
            reset_z_scale();
        }

        private void reset_z_scale()
        {
            var rt = GetComponent<RectTransform>();
            rt.localScale = Vector3.one;
        }

        /// <summary>
        /// On Steam or Windows, this forces the canvas RectTransform to 1920x1080. Other platforms
        /// keep whatever size they have.
        /// </summary>
        private void update_canvas_res()
        {
            // Preserve the screen for PC because we don't want
            // to break our UI layout by having a weird sized screen.
            var DESIGN_RESOLUTION = new Vector2(1920f, 1080f);

            var canvas_rt = GetComponent<RectTransform>();

            if (is_pc() && canvas_rt.sizeDelta != DESIGN_RESOLUTION)
            {
                canvas_rt.sizeDelta = DESIGN_RESOLUTION;
            }
        }

        private bool is_pc()
        {
            var pl = PlatformProxy.platformFeatures.GetPlatformType().platform;
            return ((pl == PlatformType.Platform.STEAM) ||
                    (pl == PlatformType.Platform.WINDOWS));
        }

        protected void show_screen()
        {
            m_canvas_group.alpha = 1f;
        }

        private void Update()
        {
            if (m_anim_system != null)
            {
                m_anim_system.AnimationUpdate();
            }
        }

        // Interface implementation

        // mach_init
        void IMachScreen.Init()
        {
            // mach_init runs last, after the animation system and registry exist, so a subclass
            // can use both from there.
            m_anim_system = new DORNEMEXAnimationSystem();
            m_msg_handler_registry = new MessageHandlerRegistry();

            // These names are the ones the screen handler passes to DoAction, choosing the "Alt"
            // pair for HA_PRESENT_ALT on entry or HA_BACK_ALT/HA_OPTION_ALT on exit.
            m_msg_handler_registry.RegisterAction("TransitionOn", transition_on);
            m_msg_handler_registry.RegisterAction("TransitionOff", transition_off);
            m_msg_handler_registry.RegisterAction("TransitionOnAlt", transition_on_alt);
            m_msg_handler_registry.RegisterAction("TransitionOffAlt", transition_off_alt);

            this.mach_init();
        }

        bool IMachScreen.HasImmediateAction(string name)
        {
            return m_msg_handler_registry.HasImmediateAction(name);
        }

        bool IMachScreen.HasImmediateAction<T>(string name, T t)
        {
            return m_msg_handler_registry.HasImmediateAction<T>(name, t);
        }

        bool IMachScreen.HasAction(string name)
        {
            return m_msg_handler_registry.HasAction(name);
        }

        bool IMachScreen.HasAction<T>(string name, T t)
        {
            return m_msg_handler_registry.HasAction<T>(name, t);
        }

        void IMachScreen.DoImmediateAction(string name)
        {
            m_msg_handler_registry.DoImmediateAction(name);
        }

        void IMachScreen.DoImmediateAction<T>(string name, T t)
        {
            m_msg_handler_registry.DoImmediateAction<T>(name, t);
        }

        IEnumerator IMachScreen.DoAction(string name)
        {
            yield return m_msg_handler_registry.DoAction(name);
        }

        IEnumerator IMachScreen.DoAction<T>(string name, T t)
        {
            yield return m_msg_handler_registry.DoAction<T>(name, t);
        }

        TResult IMachScreen.GetValue<TResult>(string name)
        {
            return m_msg_handler_registry.GetValue<TResult>(name);
        }

        TResult IMachScreen.GetValue<T, TResult>(string name, T t)
        {
            return m_msg_handler_registry.GetValue<T, TResult>(name, t);
        }

        bool IMachScreen.SkipAnimation()
        {
            // The handler's NotifyInput clears its input state when this returns true.
            return m_anim_system.PressSkipButton();
        }

        void IMachScreen.SetSkipTransitionOff(bool skip_transition_off)
        {
            m_skip_transition_off = skip_transition_off;
        }

        GameObject IMachScreen.GetGameObject()
        {
            return gameObject;
        }

        void IMachScreen.OverridePopup(bool is_popup)
        {
            // Once set, the override takes precedence for the rest of the screen's life, because
            // nothing resets it to null.
            m_popup_override = is_popup;
        }

        bool IMachScreen.IsPopup()
        {
            // Example: with m_is_popup false and OverridePopup(true) called, this returns true.
            // With no override set, it returns m_is_popup.
            return m_popup_override ?? m_is_popup;
        }

        bool IMachScreen.IsSilent()
        {
            return m_is_silent;
        }
    }
}
