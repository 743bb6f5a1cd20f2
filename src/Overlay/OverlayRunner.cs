/*
 * Feeds per-frame controller input to a single current overlay. The constructor builds an ordered
 * table of 23 entries, each pairing an overlay Message with a test for one digital control being
 * hit. Tick polls each controller, sends a control message for every hit through
 * OverlaySet.FundamentalOverlayUpdate, and keeps whatever overlay comes back as the new current
 * one. If nobody pressed anything, the overlay still gets one update with OverlayMessage.None.
 * Tick does nothing until SetOverlay has supplied an overlay.
 */
using System;
using System.Collections.Generic;

namespace Overlay {

//
// OverlayRunner
//
class OverlayRunner {

   public OverlayRunner(int num_players)
   {
      // Tick polls controller indices from 0 up to this value.
      m_num_controllers = DORNEMEXMath.iMax(1, num_players);

      m_cur = null;
      // Capacity 32 leaves room over the 23 entries added below. Table order sets the order in
      // which Tick sends simultaneous hits and the priority used by get_msg_for_player.
      m_input = new List<InputMap>(32);

      m_input.Add(make_button_map(Message.PrimarySelect, DORNEMEX.Input.GameDigitalControlType.UI_ACCEPT));
      m_input.Add(make_button_map(Message.SecondarySelect, DORNEMEX.Input.GameDigitalControlType.UI_ALT_1));
      m_input.Add(make_button_map(Message.TertiarySelect, DORNEMEX.Input.GameDigitalControlType.UI_ALT_2));
      m_input.Add(make_button_map(Message.Cancel, DORNEMEX.Input.GameDigitalControlType.UI_CANCEL));
      m_input.Add(make_button_map(Message.Start, DORNEMEX.Input.GameDigitalControlType.PAUSE));
      m_input.Add(make_button_map(Message.Back, DORNEMEX.Input.GameDigitalControlType.UI_SELECT));
      m_input.Add(make_button_map(Message.LeftShoulder, DORNEMEX.Input.GameDigitalControlType.UI_PREV_PAGE));
      m_input.Add(make_button_map(Message.RightShoulder, DORNEMEX.Input.GameDigitalControlType.UI_NEXT_PAGE));
      m_input.Add(make_button_map(Message.Up, DORNEMEX.Input.GameDigitalControlType.UI_DIGITAL_UP));
      m_input.Add(make_button_map(Message.Down, DORNEMEX.Input.GameDigitalControlType.UI_DIGITAL_DOWN));
      m_input.Add(make_button_map(Message.Left, DORNEMEX.Input.GameDigitalControlType.UI_DIGITAL_LEFT));
      m_input.Add(make_button_map(Message.Right, DORNEMEX.Input.GameDigitalControlType.UI_DIGITAL_RIGHT));
      m_input.Add(make_button_map(Message.AnalogUp, DORNEMEX.Input.GameDigitalControlType.UI_ANALOG_UP));
      m_input.Add(make_button_map(Message.AnalogDown, DORNEMEX.Input.GameDigitalControlType.UI_ANALOG_DOWN));
      m_input.Add(make_button_map(Message.AnalogLeft, DORNEMEX.Input.GameDigitalControlType.UI_ANALOG_LEFT));
      m_input.Add(make_button_map(Message.AnalogRight, DORNEMEX.Input.GameDigitalControlType.UI_ANALOG_RIGHT));

      m_input.Add(make_button_map(Message.RaceInfo, DORNEMEX.Input.GameDigitalControlType.RACE_INFO));
      m_input.Add(make_button_map(Message.CarInfo, DORNEMEX.Input.GameDigitalControlType.CAR_INFO));
      m_input.Add(make_button_map(Message.ChangeView, DORNEMEX.Input.GameDigitalControlType.CHANGE_VIEW));
      m_input.Add(make_button_map(Message.ToggleMirror, DORNEMEX.Input.GameDigitalControlType.TOGGLE_MIRROR));

      m_input.Add(make_button_map(Message.ReplayChangeView, DORNEMEX.Input.GameDigitalControlType.REPLAY_CHANGE_VIEW));
      m_input.Add(make_button_map(Message.ReplayToggleUI, DORNEMEX.Input.GameDigitalControlType.REPLAY_TOGGLE_OVERLAYS));
      m_input.Add(make_button_map(Message.ReplayToggleMusic, DORNEMEX.Input.GameDigitalControlType.REPLAY_TOGGLE_MUSIC));
   }

   public void SetOverlay(IOverlay o)
   {
      m_cur = o;
   }

   public void Tick()
   {
      if(m_cur == null) {
         return;
      }

      bool overlay_consumed = false;

      // Players are polled in index order, so when two players hit buttons on the same frame,
      // player 0's messages reach the overlay first.
      for(int player_indx = 0; player_indx < m_num_controllers; player_indx++) {
         DORNEMEX.Input.IPlayerControls pc = DORNEMEX.InputSys.Global().GetPlayerControls(player_indx);
       
         for(int i=0; i<m_input.Count; i++) {
            InputMap im = m_input[i];
            if(im.test_func(pc)) {
               OverlayMessage k = OverlayMessage.MakeControlMessage(im.key, player_indx);
               // The result replaces m_cur, so a switch made by this hit is what the next hit or
               // player is sent to.
               m_cur = OverlaySet.FundamentalOverlayUpdate(m_cur, k);
               // Set on any hit, so a frame with input never gets the extra None update.
               overlay_consumed = true;
               // FundamentalOverlayUpdate calls Consume on the message whenever the update
               // switches or reactivates the overlay. Once the message no longer reports
               // IsControlMessage, the rest of this player's table is skipped, but later players
               // are still polled.
               if(!k.IsControlMessage()) {
                  break;
               }
            }
         }
      }

      // Keeps the overlay ticking on idle frames; FadeTransitionOverlay, for one, only advances
      // when it is updated.
      if(!overlay_consumed) {
         m_cur = OverlaySet.FundamentalOverlayUpdate(m_cur, OverlayMessage.None);
      }
   }

   static Func<DORNEMEX.Input.IPlayerControls, bool> is_button_hit(DORNEMEX.Input.GameDigitalControlType c)
   {
      // The lambda captures c, so each table entry tests its own control.
      return (DORNEMEX.Input.IPlayerControls pc) => pc.ButtonHit(c);
   }

   static InputMap make_button_map(Message k, DORNEMEX.Input.GameDigitalControlType jb)
   {
      return new InputMap(is_button_hit(jb), k);
   }

   /// <summary>
   /// Returns the key of the first entry whose test passes, so earlier entries win when several
   /// controls are hit at once; Message.None when no test passes.
   /// </summary>
   Message get_msg_for_player(int player_idx)
   {
      DORNEMEX.Input.IPlayerControls pc = DORNEMEX.InputSys.Global().GetPlayerControls(player_idx);
      for(int i=0; i<m_input.Count; i++) {
         InputMap im = m_input[i];
         if(im.test_func(pc)) {
            return im.key;
         }
      }
      return Message.None;
   }

//-- Private members --------------------------------------------------------

   class InputMap {

      public InputMap(Func<DORNEMEX.Input.IPlayerControls, bool> f, Message k)
      {
         test_func = f;
         key = k;
      }

      /// <summary>
      /// Predicate over one player's controls; key is the Message sent when it returns true.
      /// </summary>
      public Func<DORNEMEX.Input.IPlayerControls, bool> test_func;
      public Message key;
   }

   private List<InputMap> m_input;
   /// <summary>
   /// Replaced by every FundamentalOverlayUpdate result, so it follows overlay switches; null makes
   /// Tick return at once.
   /// </summary>
   private IOverlay m_cur;
   private int m_num_controllers;
}

}  // namespace Overlay
