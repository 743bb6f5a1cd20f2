using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_CharacterCreator
{
    public class Common_CharacterCreatorReturn : HandlerReturn
    {
        /// <summary>
        /// Whether the player left keeping the edits (SAVE_AND_EXIT) or discarding them (EXIT).
        /// </summary>
        public enum ReturnValue
        {
            EXIT,
            SAVE_AND_EXIT,
        }

        public ReturnValue selection;

        public Common_CharacterCreatorReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }
}
