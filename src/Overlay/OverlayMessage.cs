/*
 * Pairs an overlay message type with the index of the controller that sent it, where -1 marks a
 * system message meant for everyone. The shared None, Activate and Deactivate instances are all
 * system messages. FilterForPlayer replaces a message aimed at another controller with None.
 */
using UnityEngine;

namespace Overlay
{
    public class OverlayMessage
    {
        public Message msg;
        public sbyte controller_idx;

        public static readonly OverlayMessage None = MakeSystemMessage(Message.None);
        public static readonly OverlayMessage Activate = MakeSystemMessage(Message.Activate);
        public static readonly OverlayMessage Deactivate = MakeSystemMessage(Message.Deactivate);

        private static OverlayMessage MakeSystemMessage(Message m)
        {
            return new OverlayMessage
            {
                msg = m,
                controller_idx = -1
            };
        }

        /// <summary>
        /// The index is cast to sbyte, so values outside -128 to 127 wrap around.
        /// </summary>
        public static OverlayMessage MakeControlMessage(Message m, int controller_idx)
        {
            return new OverlayMessage
            {
                msg = m,
                controller_idx = (sbyte)controller_idx
            };
        }

        /// <summary>
        /// For example, a message from controller 2 is rejected for player_idx 1. It passes when
        /// player_idx is -1 or when the message's controller is -1.
        /// </summary>
        private static bool is_interesting_to_player(OverlayMessage m, int player_idx)
        {
            bool is_for_every_player = m.controller_idx == -1;
            bool is_for_every_overlay = player_idx == -1;
            bool is_for_this_player = m.controller_idx == player_idx;
            return is_for_every_overlay | is_for_every_player | is_for_this_player;
        }

        private void init_as_message_none()
        {
            msg = Message.None;
            controller_idx = -1;
        }

        public bool IsControlMessage()
        {
            return controller_idx != -1;
        }

        /// <summary>
        /// Turns a control message into None in place. System messages, including the shared static
        /// instances, are left untouched, so consuming one cannot alter them for other users.
        /// </summary>
        public void Consume()
        {
            if(IsControlMessage())
            {
                init_as_message_none();
            }
        }
     
        public static OverlayMessage FilterForPlayer(OverlayMessage m, int player_idx)
        {
            bool interested = is_interesting_to_player(m, player_idx);
            return interested ? m : None;
        }
    }
}
