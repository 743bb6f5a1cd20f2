/*
 * Builds the in-game overlay stack on start and drives it every frame. Start pops a loading
 * indicator, creates the visual and overlay libraries, and initialises the screen scaler. It then
 * hands the runner a top overlay set, which is wrapped in a popup layer in multiplayer. Each
 * Update ticks the runner, refreshes the visual manager, and then checks whether the player should
 * be pulled out of the contest.
 */
using System.Collections.Generic;
using Overlay;
using UnityEngine;

/// <summary>
/// Layers a popup overlay over another overlay. Messages go to the popup first, and a
/// caller-supplied predicate decides whether the popup swallows them.
/// </summary>
class PopupOverlay : IOverlay
{
    private string m_name;
    private IOverlay m_popup;
    private IOverlay m_everything_else;
    private System.Func<IOverlay, bool> m_should_eat_input;

    public PopupOverlay(string name, IOverlay popup, IOverlay everything_else, System.Func<IOverlay, bool> should_eat_input) {
        m_name = name;
        m_popup = popup;
        m_everything_else = everything_else;
        m_should_eat_input = should_eat_input;
    }

    IOverlay IOverlay.Update(OverlayMessage k) {
        var was_eating_before = m_should_eat_input(m_popup);

        // To avoid overriding the lower overlay's Update(), must FundamentalOverlayUpate this before
        m_popup = OverlaySet.FundamentalOverlayUpdate(m_popup, k);
        // Checking the predicate both before and after the popup's update blanks the message for
        // the rest whenever the popup was eating input at either point, including the update in
        // which that state changes.
        if (was_eating_before || m_should_eat_input(m_popup))
        {
            k = OverlayMessage.None;
        }

        m_everything_else = OverlaySet.FundamentalOverlayUpdate(m_everything_else, k);

        return this;
    }

    string IOverlay.GetName()
    {
        return m_name;
    }

    System.Collections.Generic.IEnumerator<IVisual> IOverlay.GetVisuals()
    {
        // Popup visuals are yielded before the rest, so a consumer that relies on order sees the
        // popup first.
        var popup_visuals = m_popup.GetVisuals();
        while (popup_visuals.MoveNext())
        {
            yield return popup_visuals.Current;
        }

        var the_else_visuals = m_everything_else.GetVisuals();
        while (the_else_visuals.MoveNext())
        {
            yield return the_else_visuals.Current;
        }
    }

    bool IOverlay.ShouldReactivate()
    {
        return false;
    }
}

public class OverlaySys : DORNEMEX.Types.MonoSingleton<OverlaySys> {

    private static void check_for_quick_exit()
    {
        DORNEMEXGameMaster master = DORNEMEXGameMaster.TryGlobal();
        if (master == null)
        {
            return;
        }

        if (!master.HasPhysicsStarted())
        {
            return;
        }

        // && binds tighter than ||, so a return-to-screen request alone triggers the exit. The
        // backwards-driving check only counts when no multiplayer connection is active.
        if (ApplicationState.ShouldReturnToScreen() || !OverlayFactory.IsMultiplayerConnectionActive() && master.ShouldPlayerBeDisconnectedForDrivingBackwards())
        {
            OverlayFactory.DisconnectFromMultiplayerGameSession();
            OverlayHelper.LeaveContest();
            DORNEMEX.Types.MonoLazySingleton<DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer>.Instance.KillBlackScreen();
        }
    }

    private static void init_ingame_scaler()
    {
        GameObject go = OverlayHelper.FindOverlayObject();
        InGameScreenScaler sizer = go.GetComponent<InGameScreenScaler>();
        if (sizer != null)
        {
            sizer.Initialize();
        }
    }

    private OverlayRunner m_or;
    private VisualManager m_vm;
    private Framework m_fw;

    void Start()
    {
        DORNEMEX.Globals.LoadingIndicator.TryPopLoad("ToBePoppedByOverlaySys");

        IVisualLibrary viz_lib = VisualFactory.CreateVisualLibrary();
        IOverlayLibrary overlay_lib = OverlayFactory.CreateOverlayLibrary(viz_lib);

        init_ingame_scaler();

        m_or = new OverlayRunner(CarList.GetGlobal().CountPlayers());
        m_vm = new VisualManager();

        m_fw = new Framework(overlay_lib, m_vm);

        var top = new OverlaySet("top", null, new IOverlay[]
        {
            OverlayFactory.MakeBeginOverlay(overlay_lib, viz_lib, OverlayPolicy.GetRaceDayStartMode())
        });

        top.InitialPresent();

        IOverlay final = top;

        // The escape-menu popup is added only in multiplayer with at least one player; otherwise
        // the top set runs alone.
        if (OverlayHelper.IsMultiplayer() && CarList.GetGlobal().CountPlayers() != 0)
        {
            final = new PopupOverlay("mp-top", OverlayFactory.GetMPEscMenuOverlay(overlay_lib, viz_lib), top, OverlayFactory.ShouldMPEscMenuConsumeKeys);
        }

        m_vm.Update();
        m_or.SetOverlay(final);
    }

    protected override void DestroyImpl()
    {
        var cso = CutSceneOverlay.TryGlobalLanding();
        if (cso != null)
        {
            cso.Destroy();
        }

        m_fw.Destroy();
    }

    void Update()
    {
        m_or.Tick();
        m_vm.Update();

        // mostly we just wanna keep the framework object and everything it references alive
        System.GC.KeepAlive(m_fw);

        check_for_quick_exit();
    }
}
