/*
 * Runs a fade between two overlays as an overlay of its own. It fades a covering set of visuals in
 * while the outgoing overlay keeps ticking with no input, then hides and deactivates that overlay
 * and steps an optional action coroutine. It then shows and activates the incoming overlay while
 * the cover fades out. Each Update steps a private coroutine, keeping this overlay current until
 * the coroutine ends. The two ITransitionOverlay queries tell OverlaySet.FundamentalOverlayUpdate
 * to leave deactivating the outgoing overlay and activating the incoming one to this class.
 */
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.Utility.Coroutines;

namespace Overlay {

//|---------------------|
//| FadeTransitionOverlay       |
//|---------------------|

public class FadeTransitionOverlay : IOverlay, ITransitionOverlay {

   public FadeTransitionOverlay(IOverlay from, IEnumerator action, IOverlay to,
                                IVisualPackage fade_package)
   {
      m_cur = from;
      m_from = from;
      m_to = to;
      m_fade_vis = fade_package;
      m_update = update_func(from, to, action, fade_package.GetVisuals());
   }

   string IOverlay.GetName()
   {
      return m_fade_vis.GetName();
   }
   IEnumerator<IVisual> IOverlay.GetVisuals()
   {
      // this overlay has no visuals
      yield break;
   }

   /// <summary>
   /// The message is ignored; each call advances the coroutine one step. While it runs, m_cur
   /// follows what it yielded and this overlay stays current; after the last step m_cur is the
   /// incoming overlay, which the caller then switches to.
   /// </summary>
   IOverlay IOverlay.Update(OverlayMessage k)
   {
      if(m_update.MoveNext()) {
         m_cur = m_update.Current;
         return this;
      }
      return m_cur;
   }

   bool ITransitionOverlay.IsManagingDeactivate(IOverlay o)
   {
      return m_from==o;
   }

   bool ITransitionOverlay.IsManagingActivate(IOverlay o)
   {
      return m_to==o;
   }

   bool IOverlay.ShouldReactivate()
   {
      return false;
   }

//-- Private members --------------------------------------------------------

   IEnumerator<IOverlay> update_func(IOverlay from, IOverlay to, IEnumerator action, IEnumerable<IVisual> fade_ve)
   {
      IVisualManager vm = Framework.Global().GetVisualManager();

      // A fresh enumerator is taken for every call because SetVisibility and IsCompletelyVis use
      // up the one they are given.
      vm.SetVisibility(fade_ve.GetEnumerator(), Vis.On, TransitionType.Animated);

      // The body runs before the test, so the outgoing overlay gets at least one tick even if the
      // cover is already fully visible.
      do {
         // don't let the from overlay react to anything
         from = OverlaySet.FundamentalOverlayUpdate(from, OverlayMessage.None);
         yield return from;
      } while(!vm.IsCompletelyVis(fade_ve.GetEnumerator(), Vis.On));

      // The cover is fully visible here, so the outgoing visuals can vanish instantly behind it.
      vm.SetVisibility(from.GetVisuals(), Vis.Off, TransitionType.Instant);
      from.Update(OverlayMessage.Deactivate);

      if(action != null) {
         IEnumerator e = new NestedCoroutineIterator(action);
         while(e.MoveNext()) {
            yield return this;
         }
      }

      // The incoming overlay is shown and activated before the cover starts fading out, so it is
      // already in place when revealed.
      vm.SetVisibility(to.GetVisuals(), Vis.On, TransitionType.Animated);
      to = OverlaySet.FundamentalOverlayUpdate(to, OverlayMessage.Activate);
      vm.SetVisibility(fade_ve.GetEnumerator(), Vis.Off, TransitionType.Animated);
      
      do {
         // don't let the to overlay react to anything
         to = OverlaySet.FundamentalOverlayUpdate(to, OverlayMessage.None);
         yield return to;
      } while(!vm.IsCompletelyVis(fade_ve.GetEnumerator(), Vis.Off));
   }

   private IOverlay m_cur;
   private IOverlay m_from;
   private IOverlay m_to;
   private IVisualPackage m_fade_vis;
   private IEnumerator<IOverlay> m_update;

}

}
