/*
 * Shows a loading screen while a caller-supplied routine runs. The handler is built around that
 * IEnumerator, sends its loading text to the screen at init through the SetLoadingText message,
 * and in its update yields the routine before setting an HA_UNPRESENT return so the screen is
 * taken down once loading ends. The screen side only sets the text and plays its TransitionOn and
 * TransitionOff animator states.
 */
using System.Collections;

using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_LoadingAssets
{
    public class Common_LoadingAssets : MachUI.AMachScreen
    {
        #region Animations & Links

        [SerializeField]
        private Animator m_screen_animator;

        /// <summary>
        /// Created in mach_init; both transition coroutines use them, so init has to run before
        /// either transition.
        /// </summary>
        DORNEMEXAnimator transition_on;
        DORNEMEXAnimator transition_off;
        #endregion Animations & Links

        #region Screen Logic and Interface

        [SerializeField]
        private TMPro.TextMeshProUGUI m_loading_text;

        void set_loading_text(string loading_text)
        {
            m_loading_text.text = loading_text;
        }

        static bool is_fast_track_to_mp()
        {
            var command_args = PlatformProxy.platformFeatures.GetCommandLineParams();
            return command_args.ShouldJumpDirectlyToMultiplayer();
        }

        #endregion //#region Screen Logic and Interface

        protected override IEnumerator mach_transition_on()
        {
            yield return m_anim_system.PlayTransition(transition_on, false);
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_anim_system.PlayTransition(transition_off, false);
        }

        protected override void mach_init()
        {
            //INITIALIZE
            m_msg_handler_registry.RegisterImmediateAction<string>("SetLoadingText", set_loading_text);

            //DEFINE TRANSITION ON AND OFF
            transition_on = new DORNEMEXAnimator(m_screen_animator, "TransitionOn");
            transition_off = new DORNEMEXAnimator(m_screen_animator, "TransitionOff");

        }
    }

    #region Handler

    public class Common_LoadingAssetsReturn : MachUI.HandlerReturn
    {

        public Common_LoadingAssetsReturn(MachUI.HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }

    public class Common_LoadingAssetsHandler : MachUI.AMachScreenHandler<Common_LoadingAssetsReturn>
    {
        private IEnumerator m_coroutine;
        private string m_loading_text;

        /// <summary>
        /// Returns false so this screen is not recorded in the screen history.
        /// </summary>
        protected override bool m_uses_screen_history_system { get { return false; } }

        protected override void mach_init()
        {
            //INIT SEND THE LOADING TEXT TO THE SCREEN
            m_screen.DoImmediateAction<string>("SetLoadingText", m_loading_text);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {

            yield return m_coroutine;
            // Reached only after the yield on the loading routine resumes, so the unpresent
            // request follows the load rather than preceding it.
            SetReturnValue(new Common_LoadingAssetsReturn(MachUI.HandlerAction.HA_UNPRESENT));

        }

        /// <summary>
        /// Exit requests get HA_EXIT, unlike the HA_UNPRESENT set when loading completes.
        /// </summary>
        public override Common_LoadingAssetsReturn GetExitValue()
        {
            return new Common_LoadingAssetsReturn(MachUI.HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// The loading text is fixed here and sent to the screen in mach_init, and the handler is
        /// marked non-interruptible.
        /// </summary>
        public Common_LoadingAssetsHandler(IEnumerator loading_function)
            : base(typeof(Common_LoadingAssets).ToString(), MachUI.HandlerAction.HA_PRESENT)
        {
            m_coroutine = loading_function;
            m_loading_text = "LOADING . . .";
            m_interruptible = false;
        }
    }
    #endregion Handler
}
