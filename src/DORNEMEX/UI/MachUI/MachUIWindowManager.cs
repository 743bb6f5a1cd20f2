/*
 * Runs a stack of UI screens: DoScreen pushes a handler, checks its screen scene out of
 * MachUIScreenLibrary, shows it, runs its Update coroutine, then pops it and queues it for
 * transition off. Loaded scenes hand their screen back through RegisterScreen, which completes the
 * library's load handshake and applies any attach override set by LoadSubScreen. Each e_OnUpdate,
 * notify_update sends input for the focus player to the top handler only and checks in screens
 * whose transition off has finished. Outgoing screens move from the ready list to the
 * transition-off list and leave that list only when IsReadyForDestruction returns true.
 */
using DORNEMEX.Globals;
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DORNEMEX.UI.MachUI
{

public class MachUIWindowManager : Singleton<MachUIWindowManager> {

    /// <summary>
    /// Top of the stack is the screen currently receiving input; DoScreen pushes on entry and pops
    /// when the handler's Update coroutine finishes.
    /// </summary>
    Stack<IMachScreenHandler> m_screen_handler_stack;
    /// <summary>
    /// Screens that have finished but have not started TransitionOff yet; they wait here until
    /// start_transition_offs runs, which may be during the next DoScreen.
    /// </summary>
    List<IMachScreenHandler> m_ready_for_trans_off_handlers;
    /// <summary>
    /// Screens whose TransitionOff has been started; notify_update checks them back in to the
    /// library once they report ready for destruction.
    /// </summary>
    List<IMachScreenHandler> m_trans_off_handlers;
    MachUIScreenLibrary m_screen_library;
    int m_focus_player = 0;

    public MachUIWindowManager ()
    {
        m_screen_handler_stack = new Stack<IMachScreenHandler>();
        m_trans_off_handlers   = new List<IMachScreenHandler>();
        m_ready_for_trans_off_handlers = new List<IMachScreenHandler>();
        m_screen_library = new MachUIScreenLibrary();
        m_focus_player = 0;

        // Hooks notify_update to the relay, so input dispatch and check-in run each time
        // e_OnUpdate is raised.
        MessageRelay.Instance.e_OnUpdate += notify_update;
    }

    /// <summary>
    /// Consumed and cleared by RegisterScreen, so it applies only to the next screen that
    /// registers.
    /// </summary>
    GameObject m_screen_attach_override = null;

    void notify_update()
    {
        MachUIInputState ui_input_state = query_ui_input_state();

        // Only the topmost handler gets input; screens below it receive nothing until they are on
        // top again.
        if (m_screen_handler_stack.Count > 0)
        {
            m_screen_handler_stack.Peek().NotifyInput(ui_input_state);
        }

        // Check in any screens which are ready for destruction
        for (int i = m_trans_off_handlers.Count-1; i >= 0; --i)
        {
            // The loop runs from the end so RemoveAt does not shift unvisited entries and skip a
            // handler.
            if (m_trans_off_handlers[i].IsReadyForDestruction())
            {
                IMachScreenHandler sh = m_trans_off_handlers[i];
                m_trans_off_handlers.RemoveAt(i);
                m_screen_library.CheckInScreen(sh);
            }
        }

    }

    MachUIInputState query_ui_input_state()
    {
        MachUIInputState result;
        result = new MachUIInputState();

        IPlayerControls controls = InputSys.Global().GetPlayerControls(m_focus_player);

        result.ACCEPT_BTN = controls.ButtonHit(GameDigitalControlType.UI_ACCEPT);
        result.CANCEL_BTN = controls.ButtonHit(GameDigitalControlType.UI_CANCEL);
        result.ALT1_BTN = controls.ButtonHit(GameDigitalControlType.UI_ALT_1);
        result.ALT2_BTN = controls.ButtonHit(GameDigitalControlType.UI_ALT_2);
        result.ANIMATION_SKIP_BTN = controls.ButtonHit(GameDigitalControlType.UI_SKIP_ANIMATION);
        result.RIGHT_BUMPER = controls.ButtonHit(GameDigitalControlType.UI_NEXT_PAGE);
        result.LEFT_BUMPER = controls.ButtonHit(GameDigitalControlType.UI_PREV_PAGE);
        result.UP = controls.ButtonHit(GameDigitalControlType.UI_UP);
        result.DOWN = controls.ButtonHit(GameDigitalControlType.UI_DOWN);
        result.RIGHT = controls.ButtonHit(GameDigitalControlType.UI_RIGHT);
        result.LEFT = controls.ButtonHit(GameDigitalControlType.UI_LEFT);
        result.START = controls.ButtonHit(GameDigitalControlType.UI_START);

        // While another player has focus, player 0 can still cancel; their UI_CANCEL hit is merged
        // into the result.
        if ((m_focus_player != 0) && InputSys.Global().GetPlayerControls(0).ButtonHit(GameDigitalControlType.UI_CANCEL)) {
            result.CANCEL_BTN = true;
        }

        return result;
    }

    static IEnumerator start_transition_offs()
    {
        // Iterates backwards over the ready list while removing from it; each handler is moved to
        // the transition-off list before its TransitionOff starts, so notify_update can check it
        // in later.
        for (int i = m_instance.m_ready_for_trans_off_handlers.Count-1; i >=0; --i)
        {
            IMachScreenHandler handler = m_instance.m_ready_for_trans_off_handlers[i];

            m_instance.m_trans_off_handlers.Add(handler);
            m_instance.m_ready_for_trans_off_handlers.Remove(handler);

            var coro = DORNEMEXCoroutine.StartCoroutine(handler.TransitionOff());
            if (handler.ShouldBlockOnTransitionOff())
            {
                // Only handlers that ask to block make this coroutine wait; others run their
                // transition off alongside the next handler.
                yield return coro;
            }
        }
    }

    public static IEnumerator LoadSubScreen(IMachScreenHandler screen_handler,
                                            GameObject attach_screen_here)
    {
        // Read by RegisterScreen when the loaded scene registers, which parents the sub screen
        // here instead of the default attach point.
        m_instance.m_screen_attach_override = attach_screen_here;
        // We check in to this screen library even though there is no window for this screen...
        var co_screen = new ProductiveCoroutine<IMachScreen>(m_instance.m_screen_library.CheckOutScreen(screen_handler));

        yield return co_screen;
        
        IMachScreen screen = co_screen.Value();
        screen_handler.Init(screen);
        // Sub screens are never pushed on the stack, so they get no input from notify_update;
        // their alpha is forced to 1 and TransitionOn is started without waiting for it.
        screen.GetGameObject().GetComponent<CanvasGroup>().alpha = 1.0f;
        DORNEMEXCoroutine.StartCoroutine(screen_handler.TransitionOn());
    }

    public static void UnloadSubScreen(IMachScreenHandler screen_handler) {
        // See NOTE
        // in LoadSubScreen regarding the symmetry of this method
        m_instance.m_screen_library.CheckInScreen(screen_handler);
    }

    public static IEnumerator DoScreen(IMachScreenHandler screen_handler, IEnumerator extra_work = null)
    {
        bool top_screen_was_interruptible = false;
        if (Instance.m_screen_handler_stack.Count > 0)
        {
            top_screen_was_interruptible = Instance.m_screen_handler_stack.Peek().IsInterruptible();
            Instance.m_screen_handler_stack.Peek().SetInterruptible(false);
        }

        // Pushed before the scene loads, so the new handler is already on top when its screen
        // registers and begins receiving input.
        m_instance.m_screen_handler_stack.Push(screen_handler);

        var co_screen = new ProductiveCoroutine<IMachScreen>(m_instance.m_screen_library.CheckOutScreen(screen_handler));

        yield return co_screen;

        IMachScreen screen = co_screen.Value();
        screen_handler.Init(screen);

        // Previous screens queued with TransOffWaitsForNextScreen start leaving only after this
        // screen has loaded and been initialized, so the old screen stays up until its replacement
        // exists.
        yield return start_transition_offs();

        // Show this screen
        if (!screen.IsPopup())
        {
            UIScreenHistory.Instance.SetTabMode(screen_handler.HasChildScreens());
        }

		// The stored tab selection is read before LoadChildScreens and written back afterwards, so
		// loading children does not lose it.
		string selected_tab = UIScreenHistory.Instance.SelectionStorageTabGetSelected();

        yield return screen_handler.LoadChildScreens();

        if ( screen_handler.HasChildScreens() )
        {
            UIScreenHistory.Instance.SelectionStorageTabSetSelected(selected_tab);
        }

        screen_handler.CreateTabs();

        if ( extra_work != null ) {
            yield return DORNEMEXCoroutine.StartCoroutine(extra_work);
        }

        yield return screen_handler.TransitionOn();
        
        // Update is the screen's active life; control returns here only when the screen is done.
        yield return screen_handler.Update();

        UIScreenHistory.Instance.LeavingScreen();

        m_instance.m_screen_handler_stack.Pop();

        // Restores the interruptible flag that was saved and cleared when this screen was pushed
        // on top of it.
        if (Instance.m_screen_handler_stack.Count > 0)
        {
            Instance.m_screen_handler_stack.Peek().SetInterruptible(top_screen_was_interruptible);
        }

        // Destroy this screen when re-entrring lower screens
        m_instance.m_ready_for_trans_off_handlers.Add(screen_handler);

        // If the handler waits for the next screen, it stays in the ready list until another
        // DoScreen or StartTransitionOffs runs start_transition_offs.
        if (!screen_handler.TransOffWaitsForNextScreen())
        {
            yield return start_transition_offs();
        }
    }

    // The backend screen scenes must notify this system
    // when they are fully loaded, and may legally present themselves
    public static void RegisterScreen(IMachScreen screen)
    {
        m_instance.m_screen_library.NotifyScreenLoaded(screen, m_instance.m_screen_attach_override);
        m_instance.m_screen_attach_override = null;
    }

    public static void StartTransitionOffs()
    {
        DORNEMEXCoroutine.StartCoroutine(start_transition_offs());
    }

    public static bool TransitionOffsAreActive()
    {
        // True from when a TransitionOff starts until notify_update checks that screen back in.
        return MachUIWindowManager.Instance.m_trans_off_handlers.Count > 0;
    }

    public static void SetUIAttachPoint(IUIAttachPoint ui_attach_point)
    {
        m_instance.m_screen_library.SetUIAttachPoint(ui_attach_point);
    }

    public static void SetFocusPlayer(int player_idx)
    {
        m_instance.m_focus_player = player_idx;
    }
}

} // namespace DORNEMEX.UI.MachUI
