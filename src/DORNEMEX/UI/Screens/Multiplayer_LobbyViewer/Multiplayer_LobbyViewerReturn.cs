/*
 * Extends HandlerReturn with two flags, passing the exit action straight to the base constructor.
 */
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Multiplayer_LobbyViewer
{
    public class Multiplayer_LobbyViewerReturn : HandlerReturn
    {
        /// <summary>
        /// Both flags start false; the constructor never sets them.
        /// </summary>
        public bool go_to_race;
        public bool drop_out;

        public Multiplayer_LobbyViewerReturn(HandlerAction action_to_exit) : base(action_to_exit) { }

    }
}
