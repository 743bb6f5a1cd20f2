/*
 * Tracks a visibility state and a running transition for each visual, creating the record the
 * first time a visual is mentioned. SetVisibility only records the wanted state. The next Update
 * starts the visual's transition coroutine, and later Updates step it until it ends.
 * IsCompletelyVis therefore stays false both for a change requested since the last Update and
 * while the transition runs.
 */
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.Utility.Coroutines;

namespace Overlay {

//|-------------------|
//| VisualManager     |
//|-------------------|

public class VisualManager : IVisualManager {

   public VisualManager()
   {
      m_dict = new Dictionary<IVisual, VisualXtionInfo>();
   }

   void IVisualManager.SetVisibility(IVisual ve, Vis v, TransitionType tt)
   {
      set_visibility(ve, v, tt);
   }

   void IVisualManager.SetVisibility(IEnumerator<IVisual> ve, Vis v, TransitionType tt)
   {
      while(ve.MoveNext()) {
         set_visibility(ve.Current, v, tt);
      }
   }

   /// <summary>
   /// An empty sequence gives true. A visual never seen before counts as Off, so asking whether it
   /// is Off gives true.
   /// </summary>
   bool IVisualManager.IsCompletelyVis(IEnumerator<IVisual> v, Vis vis)
   {
      while(v.MoveNext()) {
         if(!is_completely_vis(v.Current, vis)) {
            return false;
         }
      }
      return true;
   }

   public void Update()
   {
      // The flag is rebuilt on every call from entries that are Off with a transition still
      // running.
      bool is_any_transitioning = false;
      foreach(var xi in m_dict.Values) {
         xi.Update();
         if(xi.IsActivelyTransitioningOff()) {
            is_any_transitioning = true;
         }
      }
      m_is_anything_transitioning_off = is_any_transitioning;
   }

   bool IVisualManager.IsAnythingTransitioningOff()
   {
      return m_is_anything_transitioning_off;
   }

//-- Private members --------------------------------------------------------
   VisualXtionInfo get_xi(IVisual v)
   {
      if(!m_dict.TryGetValue(v, out VisualXtionInfo xi)) {
         xi = new VisualXtionInfo(v);
         m_dict.Add(v, xi);
      }
      return xi;
   }

   void set_visibility(IVisual v, Vis vis, TransitionType tt)
   {
      if(tt == TransitionType.Animated && vis == Vis.Off) {
         // Raised at once, so IsAnythingTransitioningOff is true even before the next Update
         // starts the transition.
         m_is_anything_transitioning_off = true;
      }

      get_xi(v).SetVisibility(vis, tt);
   }

   bool is_completely_vis(IVisual v, Vis vis)
   {
      return get_xi(v).IsCompletelyVis(vis);
   }

   class VisualXtionInfo {
      public VisualXtionInfo(IVisual visual)
      {
         m_vis = visual;
         m_xtion = null;
         m_state = DefaultVisibilityState;
         m_tt = TransitionType.Instant;
         m_desired_state = m_state;
         m_desired_tt = m_tt;
      }

      /// <summary>
      /// A state change, or a switch to Instant, starts a new transition and drops any running one;
      /// a change from Instant to Animated with the same state only records the type. Example: an
      /// On visual asked for Off Animated gets its coroutine created on this call and first stepped
      /// on the next. When MoveNext returns false the coroutine is cleared and IsCompletelyVis(Off)
      /// turns true.
      /// </summary>
      public void Update()
      {
         bool state_changed = false;
         if(m_state != m_desired_state || m_desired_tt != m_tt) {
            state_changed = m_state != m_desired_state || m_desired_tt == TransitionType.Instant;
            m_state = m_desired_state;
            m_tt = m_desired_tt;
         }

         if(state_changed) {
            m_xtion = new NestedCoroutineIterator(m_vis.StartTransition(m_state, m_tt));
         }
         else if(m_xtion != null) {
            if(!m_xtion.MoveNext()) {
               m_xtion = null;
            }
         }
      }

      public void SetVisibility(Vis v, TransitionType tt)
      {
         m_desired_state = v;
         m_desired_tt = tt;
      }

      public bool IsActivelyTransitioningOff()
      {
         return m_state == Vis.Off && m_xtion != null;
      }

      public bool IsCompletelyVis(Vis v)
      {
         return v == m_state && m_xtion == null;
      }

      IVisual m_vis;
      IEnumerator m_xtion;
      Vis m_state;
      TransitionType m_tt;
      Vis m_desired_state;
      TransitionType m_desired_tt;

      /// <summary>
      /// New visuals start Off with Instant, so nothing runs for them until a visibility change is
      /// requested.
      /// </summary>
      public const Vis DefaultVisibilityState = Vis.Off;
   }

   private Dictionary<IVisual, VisualXtionInfo> m_dict;
   private bool m_is_anything_transitioning_off;
}

}
