/*
 * Shows the lost-connection overlay only while a net game exists and its connection is null.
 */
using UnityEngine;
using System.Collections;

using DORNEMEX;
using DORNEMEX.GameState;

public class VSLostConnection : VisualComponent
{
    bool should_be_visible(INetGameModel ng)
    {
        return ng.Connection() == null;
    }

    public override IEnumerator StartTransition(Overlay.Vis v, Overlay.TransitionType tt)
    {

        INetGameModel ng = GSProxy.gameState.GetNetGameModel();
        if (ng == null)
        {
            // Without a net game model the transition ends without running the base animation.
            yield break;
        }

        if (v == Overlay.Vis.On)
        {
            // Showing waits frame by frame until the connection is gone; hiding proceeds at once.
            while (!should_be_visible(ng)) {
                yield return null;
            }
        }

        var e = base.StartTransition(v, tt);
        // The base transition is stepped by hand, and each of its steps becomes a one-frame wait
        // whatever it yields.
        while (e.MoveNext()) {
            yield return null;
        }
            
    }
}
