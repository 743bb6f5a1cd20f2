/*
 * Groups child overlays into one overlay and holds the shared loop that moves any overlay on to
 * its successor. Updating the set forwards the message to each child through
 * FundamentalOverlayUpdate and writes back whichever overlay the child turned into. It then lets
 * an optional callback replace the whole set. FundamentalOverlayUpdate repeats Update until an
 * overlay returns itself. At each switch it deactivates the old overlay and activates the new one,
 * unless a transition overlay has claimed that step.
 */
using System.Collections;
using System.Collections.Generic;

namespace Overlay {

//|---------------------|
//| OverlaySet          |
//|---------------------|

public class OverlaySet : IOverlay {

   public OverlaySet(string name, UpdateFunc f, params IOverlay[] o)
   {
      m_name = name;
      // The params array itself is kept, so an array passed explicitly is shared with the caller;
      // GetChildren returns it and KlonkInitialOverlays writes into it.
      m_l = o;
      m_update = f;
   }

   public void InitialPresent()
   {
      // Shows every child's visuals instantly, then activates the set, which forwards Activate to
      // each child.
      IVisualManager vm = get_vm();
      for(int i=0; i<m_l.Length; i++) {
         vm.SetVisibility(m_l[i].GetVisuals(), Vis.On, TransitionType.Instant);
      }

      ((IOverlay)this).Update(OverlayMessage.Activate);
   }

   public void KlonkInitialOverlays(IOverlay[] ol)
   {
      // Both arrays must be the same length; children are swapped position by position, with no
      // Activate or Deactivate sent.
      DORNEMEXDebug.Assert(ol.Length==m_l.Length);
      for(int i=0; i<ol.Length; i++) {
         if(m_l[i] != ol[i]) {
            m_l[i] = ol[i];
         }
      }
   }

   public IOverlay[] GetChildren()
   {
      return m_l;
   }

   /// <summary>
   /// Example: A.Update(Cancel) returns B. The message is consumed, A gets Deactivate and its
   /// visuals animate off, B's visuals animate on, and the next pass calls B.Update(Activate). When
   /// B returns B and does not ask to reactivate, B is returned. An overlay that returns itself
   /// with ShouldReactivate true is deactivated and reactivated the same way.
   /// </summary>
   public static IOverlay FundamentalOverlayUpdate(IOverlay orig, OverlayMessage k)
   {
      IOverlay cur_o = orig;
      bool is_init_activate = true;

      // Caps the loop at 5000 passes; a chain of overlays that never settles gets orig back
      // instead.
      const int MAX_PROTECT = 5000;
      int protect = MAX_PROTECT;
      while(protect-- > 0)
      {
         IOverlay next_o = cur_o.Update(k);

         if(cur_o == next_o) {
            if(next_o.ShouldReactivate()) {
               is_init_activate = false;
            }
            else {
               return cur_o;
            }
         }

         k.Consume();

         IVisualManager vm = get_vm();
         DORNEMEXDebug.Assert(vm != null);
         DORNEMEXDebug.Assert(next_o != null);
         DORNEMEXDebug.Assert(cur_o != null);

         // handle deactivate and active transitions through a transition overlay.
         bool ok_to_deactivate = true;
         {
            ITransitionOverlay to = next_o as ITransitionOverlay;
            // Entering a transition that manages the old overlay leaves the old overlay running;
            // FadeTransitionOverlay hides and deactivates it itself.
            if(to != null && to.IsManagingDeactivate(cur_o)) {
               ok_to_deactivate = false;
            }
         }

         if(ok_to_deactivate) {
            cur_o.Update(OverlayMessage.Deactivate);
            vm.SetVisibility(cur_o.GetVisuals(), Vis.Off, TransitionType.Animated);
         }

         if(next_o == orig && is_init_activate) {
            is_init_activate = false;
         }

         bool ok_to_activate = true;
         {
            ITransitionOverlay to = cur_o as ITransitionOverlay;
            // When leaving a transition that manages the new overlay, the new overlay was already
            // activated by it, so it is sent None instead of Activate.
            if(to != null && to.IsManagingActivate(next_o)) {
               ok_to_activate = false;
            }
         }

         cur_o = next_o;
         if(ok_to_activate) {
            vm.SetVisibility(next_o.GetVisuals(), Vis.On, TransitionType.Animated);
            k = OverlayMessage.Activate;
         }
         else {
            k = OverlayMessage.None;
         }
      }
      // orig doesn't conspire with us
      return orig;
   }


   string IOverlay.GetName()
   {
      return m_name;
   }

   IEnumerator<IVisual> IOverlay.GetVisuals()
   {
      for(int i=0; i<m_l.Length; i++) {
         IEnumerator<IVisual> ve = m_l[i].GetVisuals();
         while(ve.MoveNext()) {
            yield return ve.Current;
         }
      }
   }

   IOverlay IOverlay.Update(OverlayMessage k)
   {
      for(int i=0; i<m_l.Length; i++) {
         // Every child sees the same message object, and an earlier child's switch may call
         // Consume on it before later children get it.
         m_l[i] = FundamentalOverlayUpdate(m_l[i], k);
      }

      if(m_update != null) {
         // A non-null result replaces the whole set; a null result or no callback keeps the set.
         IOverlay o = m_update(k);
         if(o != null) {
            return o;
         }
      }

      return this;
   }

   bool IOverlay.ShouldReactivate()
   {
      return false;
   }

//-- Private members --------------------------------------------------------
   private static IVisualManager get_vm()
   {
      return Framework.Global().GetVisualManager();
   }

   private string m_name;
   private IOverlay[] m_l;
   private UpdateFunc m_update;
}

}  // name space Overlay
